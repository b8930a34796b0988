/*
 * Result of removing a node; only Ok, with value 0, is named.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum RemoveNodeResult
	{
		Ok = 0,
	}
}
