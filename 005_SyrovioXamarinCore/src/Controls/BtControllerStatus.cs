/*
 * Six connection and activity states, numbered 0 to 5 by declaration order.
 */
namespace Syrovio.Xamarin.Core.Controls
{
    public enum BtControllerStatus
    {
        Connected,
        Disconnected,
        Connecting,
        Disconnecting,
        Blinking,
        Busy
    }
}
