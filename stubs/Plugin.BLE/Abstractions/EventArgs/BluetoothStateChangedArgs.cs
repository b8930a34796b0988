// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothState NewState { get; }
    }
}
