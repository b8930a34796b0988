/*
 * Kinds of network node event with explicit values: Leave is 0 and Join is 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum EventType
	{
		Leave = 0,
		Join = 1
	}
}
