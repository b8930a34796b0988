/*
 * Positions of two-byte settings in a page, stepping by 2 from StandByTime at 0 to
 * PhysicalMinTwLevel at 10.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	public enum Configuration2ByteParametersPageIds
	{
		StandByTime = 0,
		TunableWhite = 2,
		MaxTwLevel = 2 + 2,
		MinTwLevel = 2 + 2 + 2,
		PhysicalMaxTwLevel = 2 + 2 + 2 + 2,
		PhysicalMinTwLevel = 2 + 2 + 2 + 2 + 2
	}
}
