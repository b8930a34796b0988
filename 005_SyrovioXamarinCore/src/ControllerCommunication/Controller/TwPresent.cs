/*
 * Two presence values pinned explicitly, Not to 0 and Yes to 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    public enum TwPresent
    {
        Not = 0,
        Yes = 1,
    }
}
