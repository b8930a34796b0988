/*
 * Byte offsets in a status package: two 4-byte values, then two one-byte flags at offsets 8 and 9.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	public enum StatusPackageIndexes
	{
		RemainingBytes = 0, // 4 Bytes
		NextExpectedAddress = 4, // 4 Bytes
		IsSentFileCrcValid = 8, // 1 Byte
		IsInvalidAddress = 9 // 1 Byte
	}
}
