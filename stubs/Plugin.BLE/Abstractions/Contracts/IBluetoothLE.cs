// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using System;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        event EventHandler<BluetoothStateChangedArgs> StateChanged;

        bool IsAvailable { get; }

        bool IsOn { get; }

        IAdapter Adapter { get; }
    }
}
