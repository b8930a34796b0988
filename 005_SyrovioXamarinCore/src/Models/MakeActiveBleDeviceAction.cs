/*
 * An action naming, by Guid, the BLE device to mark active.
 */
using System;

namespace Syrovio.Xamarin.Core.Models
{
    public class MakeActiveBleDeviceAction {
        public Guid BleDeviceId { get; set; }
    }
}
