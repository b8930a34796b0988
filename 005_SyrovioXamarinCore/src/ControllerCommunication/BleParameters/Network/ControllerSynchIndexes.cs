/*
 * Positions 0 and 1 of the ZIndex and the SynchType in a synch parameter.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum ControllerSynchIndexes
	{
		ZIndex,
		SynchType
	}
}
