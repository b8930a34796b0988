// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
// An adapter with no radio behind it: a scan runs for ScanTimeout and ends with nothing found; a device cannot be reached.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE.Abstractions.Utils
{
    public class NoRadioAdapter : IAdapter
    {
        private CancellationTokenSource _scanCancellation;

        // Nothing is ever found, connected or lost without a radio.
        public event EventHandler<DeviceEventArgs> DeviceAdvertised { add { } remove { } }
        public event EventHandler<DeviceEventArgs> DeviceDiscovered { add { } remove { } }
        public event EventHandler<DeviceEventArgs> DeviceConnected { add { } remove { } }
        public event EventHandler<DeviceEventArgs> DeviceDisconnected { add { } remove { } }
        public event EventHandler<DeviceEventArgs> DeviceConnectionLost { add { } remove { } }

        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get; private set; }

        public int ScanTimeout { get; set; } = 10000;

        public ScanMode ScanMode { get; set; } = ScanMode.LowPower;

        public IReadOnlyList<IDevice> DiscoveredDevices { get; } = new List<IDevice>();

        public IReadOnlyList<IDevice> ConnectedDevices { get; } = new List<IDevice>();

        /// <summary>
        /// Both filters are ignored here, unlike Plugin.BLE, which applies them to the devices it
        /// finds; with no radio, the call only waits out ScanTimeout or a stop.
        /// </summary>
        public async Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions = null, Func<IDevice, bool> deviceFilter = null, CancellationToken cancellationToken = default)
        {
            if (IsScanning)
            {
                return;
            }

            _scanCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            IsScanning = true;
            try
            {
                await Task.Delay(ScanTimeout, _scanCancellation.Token);
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
                // stopped before the timeout
            }
            finally
            {
                IsScanning = false;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            _scanCancellation?.Cancel();
            IsScanning = false;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            return Task.FromException(new DeviceConnectionException("No Bluetooth radio: the device cannot be reached."));
        }

        /// <summary>
        /// This stub completes without doing anything, since it never connects a device.
        /// </summary>
        public Task DisconnectDeviceAsync(IDevice device)
        {
            return Task.CompletedTask;
        }

        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken = default)
        {
            return Task.FromException<IDevice>(new DeviceConnectionException("No Bluetooth radio: the device cannot be reached."));
        }
    }
}
