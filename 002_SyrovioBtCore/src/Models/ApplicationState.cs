/*
 * Holds an immutable array of known BLE devices and a flag that is set while a scan runs.
 */
namespace Syrovio.Bt.Core.Models
{
    using System.Collections.Immutable;

    public class ApplicationState
    {
        public ImmutableArray<BleDevice> BleControllers { get; set; }
        
        public bool IsScanning { get; set; }
    }
}
