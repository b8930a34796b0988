/*
 * Prism pub-sub event whose subscribers receive a ControllerConnectionStateMessage payload.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Messages.CurrentController;

    using Prism.Events;

    public class ActiveControllerConnectionStateEvent : PubSubEvent<ControllerConnectionStateMessage>
    {
    }
}
