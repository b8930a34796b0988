/*
 * Single position, 0, holding a peripheral's model id.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralIdIndexes
	{
		ModelId
	}
}
