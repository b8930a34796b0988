/*
 * Byte offsets in peripheral data; MacAddress at 2 leaves 6 bytes before Version at 8.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralDataIndexes
	{
		NodeId = 0,
		MacAddress = 2,
		Version = 8,
		Vendor = 9,
	}
}
