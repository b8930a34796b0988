/*
 * Prism event whose payload is an ErrorIndex value from the publisher.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using ControllerCommunication.BleParameters.Errors;

    using Prism.Events;

    public class ErrorOccurredEvent : PubSubEvent<ErrorIndex>
    {
    }
}
