/*
 * Positions 0 to 3 of the property flags, one for each flag meaning.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum PropertyFlagsIndex
	{
		ReadOnly_Select_Write,
		ContentValidity,
		PropertyImplementated,
		LastPacketIndicator
	}
}
