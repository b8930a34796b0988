/*
 * Positions 0 to 2 of a peripheral's ZIndex, GIndex and name.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralNameIndexes
	{
		ZIndex,
		GIndex,
		Name
	}
}
