/*
 * Two-valued result telling whether a BLE transmission failed or not.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
	public enum TransmissionError
	{
		NoError,
		Error
	}
}
