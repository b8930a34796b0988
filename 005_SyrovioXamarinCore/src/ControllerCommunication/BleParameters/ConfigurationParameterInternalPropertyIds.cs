/*
 * Byte property ids 0 to 6 for internal parameters; several come in sets of a mode, a poti
 * position and an app value, such as PirDelay and LightLevel.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ConfigurationParameterInternalPropertyIds : byte
	{
		PirDelayMode,                       // 0
		LightLevelMode,                     // 1
		LightLevelAppValue,                 // 2
		PirSensitivity,                     // 3
		PirDelayPotiPosition,               // 4
		PirDelayAppValue,                   // 5
		LightLevelPotiPosition              // 6
	}
}
