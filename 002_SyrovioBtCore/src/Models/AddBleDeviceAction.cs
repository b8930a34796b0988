/*
 * Message that carries only the text of a BLE device to add.
 */
namespace Syrovio.Bt.Core.Models
{
    public class AddBleDeviceAction
	{
		public string Text { get; set; }
	}
}
