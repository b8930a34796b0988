/*
 * Two app variants. CreateSceneCommand stores scenes locally for Control.
 */
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public enum AppType
    {
        Config,
        Control
    }
}
