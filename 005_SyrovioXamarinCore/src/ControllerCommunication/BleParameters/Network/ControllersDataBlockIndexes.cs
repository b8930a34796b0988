/*
 * Positions 0 to 2 of the block index, type and synch options.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum ControllersDataBlockIndexes
	{
		BlockIndex,
		Type,
		SynchOptions
	}
}
