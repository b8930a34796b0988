// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
// There is no radio here: Current is a Bluetooth LE that is on and whose adapter finds no devices.
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Utils;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        private static IBluetoothLE _current;

        public static IBluetoothLE Current => _current ?? (_current = new NoRadioBluetoothLE());
    }
}
