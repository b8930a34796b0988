/*
 * Positions 0 and 1 of the ZIndex and GIndex that address a peripheral.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralGenericDataIndexes
	{
		ZIndex,
		GIndex
	}
}
