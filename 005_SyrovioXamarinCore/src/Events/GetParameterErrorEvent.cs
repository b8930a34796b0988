/*
 * Prism event delivering a GetParameterErrorMessage to every current subscriber.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Messages.Debug;

    using Prism.Events;

    public class GetParameterErrorEvent : PubSubEvent<GetParameterErrorMessage>
    {
    }
}
