/*
 * Declares Prism pub/sub event types for app-wide notifications: language, data and connectivity
 * changes, starting and stopping a search, navigation from the root by target type, firmware
 * package transfer, forced updates, user profile changes and app lifecycle. The types hold no
 * logic, and each generic argument fixes the payload subscribers receive.
 */
using System;
using Prism.Events;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.Events
{
    public class OnLanguageChangedEvent : PubSubEvent { }
    public class OnDataChangedEvent : PubSubEvent { }
    public class OnConnectivityChangedEvent : PubSubEvent<bool>
    {

    }
    public class OnStopSearchingEvent : PubSubEvent { }
    public class OnNavigateFromRootTo : PubSubEvent<Type> { }
    public class OnStartSearchingEvent : PubSubEvent { }

    /// <summary>
    /// All three update events carry PackageTransmissionEventArgs, so one handler type can follow a
    /// transfer through start, ticks and finish.
    /// </summary>
    public class UpdateStartedEvent : PubSubEvent<PackageTransmissionEventArgs> { }
    public class ProgressTickEvent : PubSubEvent<PackageTransmissionEventArgs> { }
    public class UpdateFinishedEvent : PubSubEvent<PackageTransmissionEventArgs> { }

    /// <summary>
    /// 	Raised when a firmware update should be forced even if not necessary.
    /// </summary>
    public class ForceUpdateEvent : PubSubEvent { }

    public class UserProfileChangedEvent : PubSubEvent { }

    public class AppResumedEvent : PubSubEvent { }

    public class AppSuspendedEvent : PubSubEvent { }

    public class AppGoOfflineEvent : PubSubEvent { }
}
