/*
 * Whether a peripheral connects wirelessly (0) or by wire (1).
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralConnectionType
	{
		Wireless,
		Wired
	}
}
