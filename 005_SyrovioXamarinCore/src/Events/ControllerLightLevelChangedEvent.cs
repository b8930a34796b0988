/*
 * Prism event delivering a ControllerLightLevelChangedMessage with controller and byte level.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Messages.CurrentController;

    using Prism.Events;

    public class ControllerLightLevelChangedEvent : PubSubEvent<ControllerLightLevelChangedMessage>
    {
    }
}
