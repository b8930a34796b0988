/*
 * Byte topic ids 0 to 13 that group BLE properties; ids 0 and 9 are placeholders by name, and the
 * others pair with enums such as ControllerInfoPropertyIds, LiveDataPropertyIds and
 * NetworkPropertyIds.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum TopicIds : byte
	{
		Reserved0,                       // 0
		ControllerInfo,                  // 1
		DeviceAction,                    // 2
		ConfigurationInfo,               // 3
		ConfigurationParameter,          // 4
		ConfigurationParameterExtended,  // 5
		ConfigurationParameterInternal,  // 6
		LiveData,                        // 7
		FirmwareUpdater,                 // 8
		NotUsed9,                        // 9
		Production,                      // 10
		Network,                         // 11
		RtcTime,                         // 12
		Scenes                           // 13
	}
}
