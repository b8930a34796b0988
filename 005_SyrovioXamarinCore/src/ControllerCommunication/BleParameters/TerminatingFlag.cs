/*
 * Value of bit 0, telling whether more data remains to be read.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum TerminatingFlag
	{
		NoMoreData = 0x00,      // bit0 = 0
		MoreDataToRead = 0x01,  // bit0 = 1
	}
}
