/*
 * Prism event delivering a LevelsData payload to every subscriber at publish.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using ControllerCommunication.BleParameterHandling;

    using Prism.Events;

    public class ControllerLevelsChangedEvent : PubSubEvent<LevelsData>
    {
    }
}
