/*
 * Byte property ids of configuration parameters, split into two ranges: 0 to 16 and 128 to 133.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ConfigurationParameterPropertyIds : byte
	{
		LsAutomaticSwitchOff,       // 0
		LsAutomaticSwitchOn,        // 1
		MdAutomaticSwitchOn,        // 2
		StandByLevelState,          // 3
		StandByLevel,               // 4
		StateAfterPowerFailure,     // 5
		PushButtonBehaviour,        // 6
		MaxLightLevel,              // 7
		MinLightLevel,              // 8
		SwitchOnMode,               // 9
		SwitchOnLevel,              // 10
		ErrorFilter,                // 11
		PotiDisable,                // 12
		PresentationMode,           // 13
		Tolerance,                  // 14
		TwDetectionMode,            // 15
		UsageMode,                      // 16
		/// <summary>
		/// Restarting at 128 sets the high bit; the members that follow continue at 129 to 133, and
		/// their names match those of Configuration2ByteParametersPageIds.
		/// </summary>
		StandByTime = 128,           // 0x80        
		TunableWhite,                // 0x81 
		MaxTwLevel,                 // 0x82
		MinTwLevel,                 // 0x83
		PhysicalMaxTwLevel,         // 0x84
		PhysicalMinTwLevel          // 0x85
	}
}
