/*
 * Synch setting 0 to 3: none, full, send only, or listen only.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	public enum SynchType
	{
		NoSynch = 0,
		FullySynched = 1,
		OnlySend = 2,
		OnlyListen = 3
	}
}
