/*
 * ZIndex and Result both name position 0, and GIndex is 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum RemoveNodeIndexes
	{
		ZIndex,
		GIndex,
		Result = 0,
	}
}
