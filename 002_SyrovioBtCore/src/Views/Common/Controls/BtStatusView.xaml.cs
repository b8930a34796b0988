/*
 * Bluetooth controller connection states for the status view, numbered from 0 (Connected) through
 * 5 (Busy).
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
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
