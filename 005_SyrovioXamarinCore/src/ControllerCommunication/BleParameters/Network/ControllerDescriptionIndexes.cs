/*
 * Positions 0 and 1 of the ZIndex and the data in a controller description.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum ControllerDescriptionIndexes
	{
		ZIndex,
		Data,
	}
}
