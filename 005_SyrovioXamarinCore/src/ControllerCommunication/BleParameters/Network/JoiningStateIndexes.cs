/*
 * Index names that share values: Period and RfChannel are both 0, and Type and Panid are both 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum JoiningStateIndexes
	{
		Period = 0,
		Type = 1,
		RfChannel = 0,
		Panid = 1
	}
}
