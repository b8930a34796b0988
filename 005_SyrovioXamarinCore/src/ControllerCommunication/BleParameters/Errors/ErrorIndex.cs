/*
 * Error positions 0 to 3, the same numbers as the bit shifts in ControllerError.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors
{
	public enum ErrorIndex
	{
		DaliShortCut = 0,
		DisturbedDaliLine = 1,
		ErrorNoDaliDeviceDetected = 2,
		DaliUartLampFailure = 3
	}
}
