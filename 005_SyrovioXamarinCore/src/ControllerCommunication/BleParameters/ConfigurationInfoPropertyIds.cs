/*
 * Property ids 0 and 1 for a configuration's name and description.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ConfigurationInfoPropertyIds : byte
	{
		Name,
		Description
	}
}
