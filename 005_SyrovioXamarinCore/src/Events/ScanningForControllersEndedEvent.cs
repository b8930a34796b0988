/*
 * Prism event delivering a ScanningForControllersEndedMessage with its timeout flag.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Messages.Bluetooth;

    using Prism.Events;

    public class ScanningForControllersEndedEvent : PubSubEvent<ScanningForControllersEndedMessage>
    {
    }
}
