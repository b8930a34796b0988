/*
 * Byte property ids 0 to 2 for the production code, serial number and default config.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ProductionPropertyIds : byte
	{
		Code,
		SerialNumber,
		DefaultConfig
	}
}
