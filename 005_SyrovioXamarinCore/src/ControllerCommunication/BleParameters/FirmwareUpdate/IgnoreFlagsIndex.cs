/*
 * Indexes 0 and 1 of the firmware update ignore and flow-control flags.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	public enum IgnoreFlagsIndex
	{
		IgnoreSameFirmware, // 1 Byte
		UseNotificationsFlowControl // 1 Byte
	}
}
