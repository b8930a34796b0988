/*
 * Prism event whose payload is the IBleController passed by the publisher.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Contracts;

    using Prism.Events;

    public class ControllerAuthenticationCancelledEvent : PubSubEvent<IBleController>
    {
    }
}
