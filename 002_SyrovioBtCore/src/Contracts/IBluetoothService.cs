/*
 * Covers BLE adapter work: scanning, connecting and disconnecting controllers, blinking them,
 * updating RSSI, reading serial numbers and listing known and connected devices. Alongside the
 * managed connection list, a set of Direct methods connect, authenticate, identify and disconnect
 * one device. These return success flags and an IPcsParameterHandler that the later authentication
 * calls take.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IBluetoothService
    {
        bool IsConnected { get; }
        bool IsScanning { get; }
        bool IsBleOn { get; }
        int DiscoveredDevices { get; }

        IDevice ConnectedController { get; }

        ICollection<IDevice> ConnectedControllers { get; }

        /// <summary>
        /// Defaults to ScanMode.LowPower with a scanTimeout of 10000.
        /// </summary>
        Task StartScanningForControllersAsync(ScanMode scanMode = ScanMode.LowPower, int scanTimeout = 10000);

        Task StopScanningForControllersAsync();

        /// <summary>
        /// attemptsNumber defaults to 2.
        /// </summary>
        Task ConnectControllerAsync(IDevice device, int attemptsNumber = 2);

        Task DisconnectControllerAsync(IDevice device);

        Task StartBlinkDeviceAsync(IDevice device);
        Task StopBlinkDeviceAsync(IDevice device);

        ICollection<IDevice> GetKnownControllers();

        Task ConnectToDeviceByIdAsync(Guid deviceId, System.Threading.CancellationToken token);

        Task UpdateDeviceRssiAsync(IDevice device);

        Task<string> GetControllerSerialNumberAsync(IDevice device);

        bool RemoveFromConnectionList(Guid deviceId);

        /// <summary>
        /// Returns a tuple of success plus the IPcsParameterHandler to pass to
        /// DirectCheckAdminTypeAuthenticationAsync or DirectAuthenticationAsync.
        /// </summary>
        public Task<(bool response, IPcsParameterHandler parameterHandler)> DirectBtConnectionAsync(IDevice device);
        /// <summary>
        /// The password defaults to empty and the user type to Admin; the cancellation argument is
        /// a CancellationTokenSource, not a token, and defaults to null.
        /// </summary>
        public Task<(bool response, IPcsParameterHandler parameterHandler)> DirectSecureConnectionAsync(IDevice device, string password = "", System.Threading.CancellationTokenSource cancellationToken = null, UserType userType = UserType.Admin);
        public Task<bool> DirectDisconnectionAsync(IDevice device);
        public Task<(bool response, AnswerType answer)> DirectCheckAdminTypeAuthenticationAsync(IPcsParameterHandler parameterHandler);
        public Task<bool> DirectAuthenticationAsync(IPcsParameterHandler parameterHandler, IDevice device, string password = "", UserType userType = UserType.Admin);
        public Task<bool> DirectIdentifyAsync(IDevice device, IdentifyParameters parameter);
    }
}
