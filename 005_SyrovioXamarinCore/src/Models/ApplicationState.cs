/*
 * State holds the known BLE devices in an ImmutableArray, so changes assign a new array, plus a
 * scanning flag.
 */
using System.Collections.Immutable;

namespace Syrovio.Xamarin.Core.Models
{
    /// <summary>
    /// Root application state object. 
    /// </summary>
    public class ApplicationState {
        public ImmutableArray<BleDevice> BleControllers { get; set; }

        public bool IsScanning { get; set; }
    }
}
