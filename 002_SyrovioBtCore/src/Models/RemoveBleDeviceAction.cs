/*
 * Message naming, by Guid, the BLE device to remove.
 */
namespace Syrovio.Bt.Core.Models
{
	using System;

	public class RemoveBleDeviceAction
	{
		public Guid BleDeviceId { get; set; }
	}
}
