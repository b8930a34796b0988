/*
 * An action naming, by Guid, the BLE device to remove.
 */
using System;

namespace Syrovio.Xamarin.Core.Models
{
    public class RemoveBleDeviceAction {
        public Guid BleDeviceId { get; set; }
    }
}
