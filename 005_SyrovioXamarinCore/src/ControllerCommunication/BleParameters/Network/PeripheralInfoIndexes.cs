/*
 * Positions 0 and 1 of a peripheral's type and name.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum PeripheralInfoIndexes
	{
		Type,
		Name
	}
}
