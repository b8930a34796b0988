/*
 * Positions 0 to 2 of the ZIndex and the input and output peripherals.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum GroupMetaDataIndexes
	{
		ZIndex,
		InputPeripherals,
		OutputPeripherals
	}
}
