/*
 * Describes one BLE device by its Guid, its text and an active flag.
 */
namespace Syrovio.Bt.Core.Models
{
	using System;

    public class BleDevice
	{
		public Guid Id { get; set; }

        public bool IsActive { get; set; }

        public string Text { get; set; }
    }
}
