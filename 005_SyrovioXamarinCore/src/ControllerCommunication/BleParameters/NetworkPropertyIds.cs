/*
 * Byte property ids 0 to 18 of the network topic, covering network data, controllers, groups,
 * peripherals, joining and node removal.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum NetworkPropertyIds : byte
	{
		NetworData,
		NetworkId,
		NetworkName,
		NetworkDescription,
		NetworkPassword,
		ControllerName,
		ControllerDescription,
		ControllersDataBlock,
		ControllerSynch,
		GroupData,
		PeripheralInfo,
		PeripheralName,
		PeripheralData,
		PeripheralModelId,
		CreateNetwork,
		JoiningState,
		JoinNetwork,
		NetworkNodesChanged,
		RemoveNode,
	}
}
