/*
 * Positions 0 to 2 of the ZIndex, GIndex and EventType in a node change.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum NetworkNodesChangedIndexes
	{
		ZIndex,
		GIndex,
		EventType
	}
}
