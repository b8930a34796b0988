/*
 * Consecutive byte indexes 0 to 3 for hours, minutes, seconds and a timestamp.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	public enum RtcTimerPropertyIdExtendedPropertyIndexes : byte
	{
		SHours = 0,
		Minutes = SHours + 1,
		Seconds = Minutes + 1,
		TimeStamp = Seconds + 1
	}
}
