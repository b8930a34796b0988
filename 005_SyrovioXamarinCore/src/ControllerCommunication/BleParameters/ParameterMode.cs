/*
 * Whether parameters come from the Poti (0) or the App (1).
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ParameterMode
	{
		Poti,
		App
	}
}
