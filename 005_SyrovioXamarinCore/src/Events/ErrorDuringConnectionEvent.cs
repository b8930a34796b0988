/*
 * Prism event whose payload is the IDevice passed by the publisher.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Plugin.BLE.Abstractions.Contracts;

    using Prism.Events;

    public class ErrorDuringConnectionEvent : PubSubEvent<IDevice>
    {
    }
}
