/*
 * A plain record of one BLE device: its Guid, active flag and display text.
 */
using System;

namespace Syrovio.Xamarin.Core.Models
{
    public class BleDevice
    {
        public Guid Id { get; set; }

        public bool IsActive { get; set; }

        public string Text { get; set; }
    }
}
