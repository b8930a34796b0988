/*
 * Lets callers scan for Bluetooth NFC readers, stop scanning, connect to a discovered device or to
 * one known by its Guid, and disconnect. Events report each device's discovery, connection,
 * disconnection and loss, and the timeouts of a scan or a connection attempt.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.TFTBackend.BluetoothService.Contracts
{
    /// <summary>
    /// Finds Bluetooth NFC readers and connects to one.
    /// </summary>
    public interface IBluetoothReader
    {
        event EventHandler<IDevice> DeviceDiscovered;
        event EventHandler<IDevice> DeviceDisconnected;
        event EventHandler<IDevice> DeviceConnected;
        event EventHandler<IDevice> DeviceLost;
        event EventHandler<IDevice> DeviceScanTimeoutElapsed;
        event EventHandler<IDevice> DeviceConnectionTimeoutElapsed;

        bool IsEnabled { get; }
        /// <summary>
        /// IsDeviceConnected and ConnectedDevice have setters, so code outside the implementation
        /// can change the connection state too.
        /// </summary>
        bool IsDeviceConnected { get; set; }
        bool IsDeviceScanning { get; }
        IDevice ConnectedDevice { get; set; }

        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task StopScanningForKnownDevicesAsync();
        Task ConnectDeviceAsync(IDevice device);
        Task ConnectToKnownDeviceAsync(Guid guid);
        Task DisconnectDeviceAsync(IDevice device);
    }
}
