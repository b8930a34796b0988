/*
 * Bluetooth radio and device access. It scans for controllers, connects and disconnects devices,
 * blinks a device, refreshes RSSI and reads serial numbers. It also tracks connected and known
 * devices. IsBleOn, IsScanning and IsConnected report the current state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBluetoothService
    {
        bool IsConnected { get; }
        bool IsScanning { get; }
        bool IsBleOn { get; }
        IDevice ConnectedController { get; }
        ICollection<IDevice> ConnectedControllers { get; }

        Task StartScanningForControllersAsync();

        Task StopScanningForControllersAsync();

        Task ConnectControllerAsync(IDevice device);

        Task DisconnectControllerAsync(IDevice device);

        Task StartBlinkDeviceAsync(IDevice device);

        Task StopBlinkDeviceAsync(IDevice device);
        ICollection<IDevice> GetKnownControllers();
        /// <summary>
        /// Connects to a device by its id. The token lets the caller cancel the attempt.
        /// </summary>
        Task ConnectToDeviceByIdAsync(Guid deviceId, CancellationToken token);
        Task UpdateDeviceRssiAsync(IDevice device);
        Task<string> GetControllerSerialNumberAsync(IDevice device);

        bool RemoveFromConnectionList(Guid deviceId);
    }
}
