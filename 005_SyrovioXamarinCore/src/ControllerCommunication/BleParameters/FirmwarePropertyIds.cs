/*
 * Firmware update property ids 0 to 5, followed by OnBlockOk set explicitly to 7.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum FirmwarePropertyIds : byte
	{
		FileInfoPackage,
		DataPackage,
		StatusPackage,
		PerformUpdate,
		OnBlockError,
        OnPageOk,
        OnBlockOk = 7
	}
}
