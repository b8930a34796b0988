/*
 * Single-bit masks covering one byte: bit 0 ignores the same firmware version, and bits 1 to 7 are
 * named reserved.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	public enum IgnoreMasks
	{
		IGNORE_SAME_FIRMWARE_VERSION = 0x01,
		RESERVED1 = 0x02,
		RESERVED2 = 0x04,
		RESERVED3 = 0x08,
		RESERVED4 = 0x10,
		RESERVED5 = 0x20,
		RESERVED6 = 0x40,
		RESERVED7 = 0x80
	}
}
