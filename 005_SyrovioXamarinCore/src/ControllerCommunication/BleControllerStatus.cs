/*
 * Connection and activity states a BLE controller can be in.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication
{
	public enum BleControllerStatus
	{
		Connecting,
		Connected,
		Disconnecting,
		Disconnected,
		Blinking,
		Busy
	}
}
