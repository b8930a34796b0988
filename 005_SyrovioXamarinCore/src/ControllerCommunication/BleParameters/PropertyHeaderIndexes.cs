/*
 * Positions 0 to 4 of the topic, property, flags, package size and address in a property header.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum PropertyHeaderIndexes
	{
		TopicId,
		PropertyId,
		Flags,
		PackageSize,
		Address
	}
}
