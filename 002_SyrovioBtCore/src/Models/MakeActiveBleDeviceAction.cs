/*
 * Message naming, by Guid, the BLE device to make active.
 */
namespace Syrovio.Bt.Core.Models
{
    using System;

    public class MakeActiveBleDeviceAction
    {
        public Guid BleDeviceId { get; set; }
    }
}
