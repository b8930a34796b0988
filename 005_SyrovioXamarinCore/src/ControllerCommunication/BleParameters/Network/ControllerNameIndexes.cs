/*
 * Positions 0 and 1 of the ZIndex and the data in a controller name.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum ControllerNameIndexes
	{
		ZIndex,
		Data
	}
}
