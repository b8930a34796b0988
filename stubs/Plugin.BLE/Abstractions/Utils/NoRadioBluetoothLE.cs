// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
// The platform implementation is not rebuilt: there is no radio here, so Bluetooth is on and its adapter finds no devices.
using System;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Utils
{
    public class NoRadioBluetoothLE : IBluetoothLE
    {
        /// <summary>The state never changes: the stand-in radio stays on.</summary>
        public event EventHandler<BluetoothStateChangedArgs> StateChanged { add { } remove { } }

        public bool IsAvailable => true;

        public bool IsOn => true;

        public IAdapter Adapter { get; } = new NoRadioAdapter();
    }
}
