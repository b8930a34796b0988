/*
 * Two index layouts sharing values: State and RfChannel are both 0, and Name and Panid are both 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum CreateNetworkIndexes
	{
		State = 0,
		Name = 1,
		RfChannel = 0,
		Panid = 1
	}
}
