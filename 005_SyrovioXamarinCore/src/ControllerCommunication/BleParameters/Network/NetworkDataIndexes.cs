/*
 * Byte offsets in network data; Epid at 4 leaves 8 bytes before NumberControllers at 12.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum NetworkDataIndexes
	{
		ZoneStatus = 0,
		RfChannel = 1,
		Panid = 2,
		Epid = 4,
		NumberControllers = 12,
		MyZIndex = 13,
		DataVersion = 14
	}
}
