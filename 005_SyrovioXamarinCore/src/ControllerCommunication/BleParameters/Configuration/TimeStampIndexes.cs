/*
 * Byte indexes 0 and 1 selecting a winter-time or actual timestamp.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	public enum TimeStampIndexes : byte
	{
		WinterTime = 0,
		Actual = 1
	}
}
