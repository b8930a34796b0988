/*
 * Wraps the Plugin.BLE adapter to scan for, connect to, blink and disconnect controllers, and
 * turns adapter events into Prism event-aggregator events. Most public operations stop any running
 * scan first and then run their BLE work through the shared command queue. Three pieces of shared
 * state steer the connect events: PendingToConnectControllers holds ids this service asked to
 * connect, PendingBlinkControllers holds devices being opened only to blink, and
 * ConnectedControllers holds devices kept open for blinking. OnDeviceConnected reads these to
 * decide whether a new connection becomes ConnectedController or is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.Bluetooth;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
    public class BluetoothService : IBluetoothService
    {
        private readonly IBluetoothLE _ble;
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        private readonly IBleCommandQueue _bleCommandQueue;
        private readonly IUserService _userService;
        private readonly IAdapter _adapter;

        public BluetoothService(
            IBluetoothLE ble,
            Prism.Events.IEventAggregator eventAggregator,
            IBleCommandQueue commandQueue,
            IUserService userService)
        {
            _ble = ble;
            _eventAggregator = eventAggregator;
            _bleCommandQueue = commandQueue;
            _userService = userService;
            _adapter = ble.Adapter;

            // ScanTimeoutElapsed publishes scan-ended with true, while
            // StopScanningForControllersAsync publishes it with false, so subscribers can tell a
            // timeout from an explicit stop.
            ble.StateChanged += (sender, args) => { OnBleStateChanged(args); };
            _adapter.DeviceConnected += async (sender, args) => { await OnDeviceConnected(args.Device); };
            _adapter.DeviceDiscovered += (sender, args) => { OnDeviceDiscovered(args.Device); };
            _adapter.DeviceDisconnected += (sender, args) => { OnDeviceDisconnected(args.Device); };
            _adapter.DeviceConnectionLost += (sender, args) => OnDeviceLost(args.Device);
            _adapter.ScanTimeoutElapsed += (sender, args) => { PublishScanTimeoutElapsed(true); };

            // Both sets compare devices by Id through DeviceComparer, so two IDevice instances for
            // the same peripheral count as one member.
            PendingBlinkControllers = new HashSet<IDevice>(new DeviceComparer());
            ConnectedControllers = new HashSet<IDevice>(new DeviceComparer());
            PendingToConnectControllers = new List<Guid>();
        }

        private void OnBleStateChanged(BluetoothStateChangedArgs args)
        {
            // Only On and Off are forwarded; any other adapter state is dropped without an event.
            var availableStates = new[] {BluetoothState.On, BluetoothState.Off};
            if (availableStates.Contains(args.NewState))
            {
                _eventAggregator.GetEvent<BleStateChangedEvent>().Publish(args.NewState);
            }
        }

        /// <summary>
        /// Devices being opened by StartBlinkDeviceAsync; a DeviceConnected event for one of them
        /// does not make it the ConnectedController.
        /// </summary>
        private HashSet<IDevice> PendingBlinkControllers { get; }
        
        /// <summary>
        /// Ids this service asked to connect; OnDeviceConnected accepts a connection only if it can
        /// remove the id from here.
        /// </summary>
        private List<Guid> PendingToConnectControllers { get; }
        
        /// <summary>
        /// Becomes true once OnDeviceConnected accepts a device and false again when
        /// RemoveDisconnectedDevice clears it on disconnect or loss.
        /// </summary>
        public bool IsConnected => ConnectedController != null;

        public bool IsBleOn => _ble.IsOn;

        public bool IsScanning => _adapter.IsScanning;

        public IDevice ConnectedController { get; private set; }

        /// <summary>
        /// Devices opened for blinking and kept open until StopBlinkDeviceAsync; tracked separately
        /// from ConnectedController.
        /// </summary>
        public ICollection<IDevice> ConnectedControllers { get; }

        public ICollection<IDevice> GetKnownControllers()
        {
            // Keeps only devices DeviceUtils recognises as a controller type; in the admin app,
            // users who are not IsGod further see only types the user service supports.
            var devices = _adapter.DiscoveredDevices.Where(d => DeviceUtils.GetControllerType(d) != ControllerType.Unknown).ToList();

            if (Syrovio.IsAdminApp && !_userService.IsGod)
            {
                devices = devices.Where(d => _userService.IsControllerTypeSupported(DeviceUtils.GetControllerType(d))).ToList();
            }

            return devices;
        }

        public async Task<String> GetControllerSerialNumberAsync(IDevice device)
        {
            // Unlike the other BLE operations here, this read is not wrapped in the command queue.
            var parameterFactory = new ParameterFactory(device);
            var parameter = parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber);
            var serialNumber = await parameter.GetAsync();

            return serialNumber;
        }

        private ILogger Logger => Common.Services.Logger.Current;

        private void PublishScanTimeoutElapsed(bool isTriggeredByTimeout)
        {
            var message = new ScanningForControllersEndedMessage(isTriggeredByTimeout);
            _eventAggregator.GetEvent<ScanningForControllersEndedEvent>().Publish(message);
        }

        private async Task OnDeviceConnected(IDevice device)
        {
            // A requested connection is accepted unless it was started for blinking. Example:
            // ConnectControllerAsync(A) adds A.Id, this call removes it, A becomes
            // ConnectedController and ControllerConnectedEvent fires.
            if(RemoveFromConnectionList(device.Id))
            {
                if (!PendingBlinkControllers.Contains(device))
                {                    
                    ConnectedController = device;
                    _eventAggregator.GetEvent<ControllerConnectedEvent>().Publish(device);
                }
            }
            else if (ConnectedController == null || device.Id != ConnectedController.Id)
            {
                // An unrequested connection that is not the current controller is closed; a repeat
                // event for the current controller is left alone.
                await DisconnectControllerAsync(device);
            }
        }

        private void OnDeviceDisconnected(IDevice device)
        {
            // Read before RemoveDisconnectedDevice, which clears ConnectedController; read
            // afterwards it would be false and the disconnect event would not fire.
            var deviceWasConnected = IsConnectedDevice(device);
            RemoveDisconnectedDevice(device);
            // Drops any still-pending request so a later connection of the same id is not treated
            // as requested.
            RemoveFromConnectionList(device.Id);

            if (deviceWasConnected)
            {
                _eventAggregator.GetEvent<ControllerDisconnectedEvent>().Publish(device);
            }
        }

        private void OnDeviceLost(IDevice device)
        {
            // Unlike OnDeviceDisconnected, the lost event is published for any device, not only
            // the current controller, and the pending-connect list is left unchanged.
            RemoveDisconnectedDevice(device);
            _eventAggregator.GetEvent<ControllerLostEvent>().Publish(device);
        }

        private void RemoveDisconnectedDevice(IDevice device)
        {
            if (PendingBlinkControllers.Contains(device))
            {
                PendingBlinkControllers.Remove(device);
            }

            if (ConnectedControllers.Contains(device))
            {
                ConnectedControllers.Remove(device);
            }

            // ConnectedController is cleared only when the departing device matches it by Id.
            if (IsConnectedDevice(device))
            {
                ConnectedController = null;
            }
        }
        private void OnDeviceDiscovered(IDevice device)
        {
            var controllerType = DeviceUtils.GetControllerType(device);
            // Unlike GetKnownControllers, the supported-type filter applies in every app and user
            // role.
            if (controllerType != ControllerType.Unknown && _userService.IsControllerTypeSupported(controllerType))
            {
                var message = new ControllerDiscoveredMessage(device, controllerType);
                _eventAggregator.GetEvent<ControllerDiscoveredEvent>().Publish(message);
            }
        }
        
        private bool IsConnectedDevice(IDevice device)
        {
            // With no current controller the comparison yields null, and == true turns that into
            // false.
            return ConnectedController?.Id.Equals(device.Id) == true;
        }

        public async Task StartScanningForControllersAsync()
        {
            // The queued command returns false when already scanning or when starting fails, so
            // the started event is published only for a scan this call began.
            var success = await _bleCommandQueue.EnqueueCommand(() =>
            {
                if(_adapter.IsScanning)
                {
                    return Task.FromResult(false);
                }
                try
                {
                    // The scan task is not awaited: only a synchronous throw or an already-faulted
                    // task is caught, and the command reports success once the scan has been
                    // started.
                    var scanTask = _adapter.StartScanningForDevicesAsync();
                    if (scanTask.IsFaulted)
                    {
                        Logger.Exception("Start scanning exception", scanTask.Exception);
                        return Task.FromResult(false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception("Start scanning exception", ex);
                    return Task.FromResult(false);
                }

                return Task.FromResult(true);
            }, "Start scan");

            if (success)
            {
                _eventAggregator.GetEvent<ScanningForControllersStartedEvent>().Publish();
            }
        }

        public async Task StopScanningForControllersAsync()
        {
            // The ended event goes out with false even if no scan was running, since connect,
            // disconnect and blink calls all pass through here first.
            await _bleCommandQueue.EnqueueCommand(() => _adapter.StopScanningForDevicesAsync(), "Stop scan");

            PublishScanTimeoutElapsed(false);
        }

        public async Task ConnectControllerAsync(IDevice device)
        {
            
            // With ConfigureAwait(false) the rest of this method, including the list update, may
            // run off the calling thread.
            await StopScanningForControllersAsync().ConfigureAwait(false);
            
            // The id is registered before queuing so the DeviceConnected event raised by the
            // connection is recognised as requested.
            if(!PendingToConnectControllers.Contains(device.Id))
            {
                PendingToConnectControllers.Add(device.Id);
            }

            try
            {
                await _bleCommandQueue.EnqueueCommand(async () =>
                {
                    // Already open for blinking or as the current controller: no new connection is
                    // made, and OnDeviceConnected runs directly to promote it or publish the
                    // connected event again.
                    if (ConnectedControllers.Contains(device) || IsConnectedDevice(device))
                    {
                        await OnDeviceConnected(device);
                        return;
                    }

                    try
                    {
                        // Connection failures are published as ErrorConnectingToControllerEvent
                        // and swallowed here, so they do not reach the outer catch blocks, and the
                        // id stays pending.
                        await _adapter.ConnectToDeviceAsync(device).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        Logger.Debug("Unable to connect to controller" + device.Name);
                        _eventAggregator.GetEvent<ErrorConnectingToControllerEvent>().Publish(device);
                    }

                }, "Connect", timeout: 10000).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                // A TimeoutException from the queued call, given 10000 as its timeout, is tracked
                // under its own label but ends the same way as other failures: the device is
                // reported lost.
                Track.TrackError(ex, GetType().Name, "Connect timeout");
                OnDeviceLost(device);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, "Connect");
                OnDeviceLost(device);
            }
        }

        public async Task DisconnectControllerAsync(IDevice device)
        {
            await StopScanningForControllersAsync();

            // The pending request is dropped before disconnecting, so a DeviceConnected event
            // arriving late for this id is no longer accepted.
            RemoveFromConnectionList(device.Id);
            try
            {
                await _bleCommandQueue.EnqueueCommand(async () => await _adapter.DisconnectDeviceAsync(device), "Disconnect");
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, "Disconnect");

                // Queue failures are tracked and shown to the user in a dialog instead of being
                // rethrown.
                await Mvx.Resolve<IUserDialogs>().ShowErrorDialogAsync("BLE exception. Please try again.");
            }
        }

        public async Task StartBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForControllersAsync();
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                // A second blink request for a device already being opened returns at once.
                if (PendingBlinkControllers.Contains(device))
                {
                    return;
                }

                // Marked before connecting so the resulting DeviceConnected event does not make
                // this device the ConnectedController.
                PendingBlinkControllers.Add(device);

                if (ConnectedControllers.Contains(device) == false)
                {
                    // The current controller is already connected, so it is only recorded in
                    // ConnectedControllers, not reconnected.
                    if (!IsConnectedDevice(device))
                    {
                        try
                        {
                            await _adapter.ConnectToDeviceAsync(device);
                        }
                        catch
                        {
                            // On failure the pending mark is cleared and the exception rethrown
                            // out of the queued command.
                            PendingBlinkControllers.Remove(device);
                            throw;
                        }
                    }

                    ConnectedControllers.Add(device);
                }

                PendingBlinkControllers.Remove(device);

                await WriteBlinkCommandAsync(device, true);
            }, "Start Blink");
        }

        public async Task StopBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForControllersAsync();
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                // Only devices opened for blinking get the stop write; the current controller is
                // never disconnected here.
                if (ConnectedControllers.Contains(device))
                {
                    await WriteBlinkCommandAsync(device, false);
                    ConnectedControllers.Remove(device);
                }

                // Any device that is not the current controller gets a disconnect request, even
                // one that was never opened.
                if (!IsConnectedDevice(device))
                {
                    Logger.Debug("Have to disconnect " + device.Name);
                    await _adapter.DisconnectDeviceAsync(device);
                }
            }, "Stop Blink");
        }

        private static async Task WriteBlinkCommandAsync(IDevice device, bool enabled)
        {
            var service = await device.GetServiceAsync(UuidRegistry.Gatt.Service.IdentifyDevice);

            var characteristic =
                await service.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.IdentifyDevice);

            // A single byte, 1 to start identification and 0 to stop, written to the identify
            // characteristic.
            await characteristic.WriteAsync(new[] {(byte) (enabled ? 1 : 0)});
        }

        public Task ConnectToDeviceByIdAsync(Guid deviceId, CancellationToken token)
        {
            // Registers the id as requested but, unlike ConnectControllerAsync, neither stops
            // scanning nor uses the command queue.
            if (!PendingToConnectControllers.Contains(deviceId))
            {
                PendingToConnectControllers.Add(deviceId);
            }

            return _adapter.ConnectToKnownDeviceAsync(deviceId, default(ConnectParameters), token);
        }

        public bool RemoveFromConnectionList(Guid deviceId)
        {
            // True only when the id was pending and got removed; OnDeviceConnected relies on this
            // to tell requested connections from others.
            return PendingToConnectControllers.Contains(deviceId) && PendingToConnectControllers.Remove(deviceId);
        }

        public async Task UpdateDeviceRssiAsync(IDevice device)
        {
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                await device.UpdateRssiAsync();
            }, "UpdateRssi");
        }
    }
}
