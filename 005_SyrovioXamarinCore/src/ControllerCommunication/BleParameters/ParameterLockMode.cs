/*
 * Parameter lock state: Unlock is 0 and LockToOnlyApp is 1; no other value is named.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ParameterLockMode
	{
		Unlock,
		LockToOnlyApp,
	}
}
