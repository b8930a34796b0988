/*
 * Marks a network node as a peripheral (0) or a controller (1).
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum NodeType
	{
		Peripheral,
		Controller,
	}
}
