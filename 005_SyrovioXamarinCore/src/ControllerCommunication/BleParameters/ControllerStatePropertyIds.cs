/*
 * Byte ids 0 to 4 of commands such as reboot, calibration and PIR tests.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ControllerStatePropertyIds : byte
	{
		Reboot,
		CheckLampError,
		StartCalibration,
		StartPirTest,
		StopPirTest
	}
}
