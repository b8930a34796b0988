/*
 * Stop condition with explicit values: ZeroDetected is 0x00 and None is 0x01.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum StopCondition
	{
		ZeroDetected = 0x00,
		None = 0x01,
	}
}
