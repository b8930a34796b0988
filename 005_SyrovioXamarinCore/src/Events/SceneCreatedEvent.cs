/*
 * Prism event whose payload is the Scene passed by the publisher.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using Models.App;

    using Prism.Events;

    public class SceneCreatedEvent : PubSubEvent<Scene>
    {
    }
}
