// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceAdvertised;

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        event EventHandler<DeviceEventArgs> DeviceConnected;

        event EventHandler<DeviceEventArgs> DeviceDisconnected;

        event EventHandler<DeviceEventArgs> DeviceConnectionLost;

        event EventHandler ScanTimeoutElapsed;

        bool IsScanning { get; }

        /// <summary>Scan duration in milliseconds.</summary>
        int ScanTimeout { get; set; }

        ScanMode ScanMode { get; set; }

        IReadOnlyList<IDevice> DiscoveredDevices { get; }

        IReadOnlyList<IDevice> ConnectedDevices { get; }

        Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions = null, Func<IDevice, bool> deviceFilter = null, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);

        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken = default);
    }
}
