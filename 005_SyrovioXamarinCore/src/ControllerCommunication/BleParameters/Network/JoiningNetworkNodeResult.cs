/*
 * Result of a node joining a network: not joined, joined, or error.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum JoiningNetworkNodeResult
	{
		NotJoined,
		Joined,
		Error
	}
}
