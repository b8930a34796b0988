/*
 * Controller reachability. CreateSceneCommand refuses Offline controllers and uses the local store
 * in Demo.
 */
namespace Syrovio.Xamarin.Core.Contracts
{
    public enum ControllerState
    {
        Offline,
        Demo,
        Online
    }
}
