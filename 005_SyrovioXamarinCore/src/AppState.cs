/*
 * Two lifecycle states for the running application: resumed or suspended.
 */
namespace Syrovio.Xamarin.Core
{
    public enum AppState
    {
        Resumed,
        Suspended
    }
}
