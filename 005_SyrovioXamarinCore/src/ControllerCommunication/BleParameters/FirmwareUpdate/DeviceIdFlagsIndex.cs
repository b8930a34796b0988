/*
 * Indexes 0 to 3 of the device id flags, one per device family.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	public enum DeviceIdFlagsIndex
	{
		LUXeye,
		Zigbee,
		DALIecoBT,
		DALIBT
	}
}
