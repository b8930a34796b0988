/*
 * Byte-sized property kind, 0 to 2: Short, Medium or Long.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum PropertyType : byte
	{
		Short,
		Medium,
		Long
	}
}
