/*
 * Payload-free Prism event; subscribers only learn that it was published.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Prism.Events;

    public class FactoryNewStatusChangedEvent : PubSubEvent
    {
    }
}
