/*
 * Byte offsets of the extended parameters; the gaps give SwitchOffDelayTime 2 bytes,
 * MotionDetection 1 and RegulationValue 2, so DayLightRegulation starts at 5.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	public enum ConfigurationParameterPropertyIdExtendedPropertyIndexs : byte
	{
		SwitchOffDelayTime = 0,
		MotionDetection = SwitchOffDelayTime + 2,
		RegulationValue = MotionDetection + 1,
		DayLightRegulation = RegulationValue + 2
	}
}
