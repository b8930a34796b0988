/*
 * Property ids 0 to 3 of the extended configuration parameters.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ConfigurationParameterPropertyIdExtendedPropertyIds : byte
	{
		SwitchOffDelayTime,
		MotionDetection,
		RegulationValue,
		DayLightRegulation
	}
}
