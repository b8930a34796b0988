/*
 * Manages Bluetooth LE controllers by listening to radio and adapter events, filtering devices by
 * controller type and app configuration, and republishing them as aggregator events. Scanning,
 * queued connects, disconnects, blinking and RSSI updates go through a shared command queue with
 * per-command timeouts, while the direct connection methods call the adapter straight. Three
 * collections hold shared state: devices busy with direct commands, devices connected for
 * blinking, and IDs waiting for a connection. A connect must register the device ID as pending
 * first, because the adapter's connected callback accepts a device only when it finds that ID and
 * disconnects others that are not the current controller. Secure connection runs a connect, then a
 * challenge request, then a hashed password response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Prism.Events;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    /// <summary>
    /// Service to Manage Controllers
    /// </summary>
    public class BluetoothService : IBluetoothService
    {
        private readonly IBluetoothLE _ble;
        
        private readonly IEventAggregator _eventAggregator;
        private readonly IBleCommandQueue _bleCommandQueue;
        private readonly IUserService _userService;
        private readonly IAdapter _adapter;
        private readonly IAppConfigurationService _appConfigurationService;

        /// <summary>
        /// Devices being handled by a direct connection or a blink. While a device is in this set,
        /// OnDeviceConnected does not make it the current controller or publish the connected
        /// event.
        /// </summary>
        private HashSet<IDevice> PendingDirectCommandControllers { get; }
        /// <summary>
        /// IDs of connections started by this service. OnDeviceConnected consumes an entry, and
        /// each add is guarded by Contains, so an ID appears at most once.
        /// </summary>
        private IList<Guid> PendingToConnectControllers { get; }

        public BluetoothService(IBluetoothLE ble, IEventAggregator eventAggregator, IBleCommandQueue commandQueue, IUserService userService, IAppConfigurationService appConfigurationService)
        {
            _ble = ble;
            _eventAggregator = eventAggregator;
            _bleCommandQueue = commandQueue;
            _userService = userService;
            _appConfigurationService = appConfigurationService;

            _adapter = ble.Adapter;

            // The handlers are wired once here for the life of the service and are not
            // unsubscribed in the code shown.
            ble.StateChanged += (sender, args) => OnBleStateChanged(args);
            _adapter.DeviceAdvertised += async (sender, args) => await OnDeviceAdvertised( args.Device);
            _adapter.DeviceConnected += async (sender, args) => await OnDeviceConnected( args.Device);
            _adapter.DeviceConnectionLost += (sender, args) => OnDeviceLost( args.Device);
            _adapter.DeviceDisconnected += (sender, args) => OnDeviceDisconnected( args.Device);
            _adapter.DeviceDiscovered += (sender, args) => OnDeviceDiscovered( args.Device);
            _adapter.ScanTimeoutElapsed += (sender, args) => PublishScanTimeoutElapsed(true);

            // Both sets use DeviceComparer, so different IDevice instances with the same Id count
            // as one member.
            PendingDirectCommandControllers = new HashSet<IDevice>(new DeviceComparer());
            ConnectedControllers = new HashSet<IDevice>(new DeviceComparer());
            PendingToConnectControllers = new List<Guid>();
        }

        /// <summary>
        /// Only On and Off are forwarded; any other state change is dropped.
        /// </summary>
        private void OnBleStateChanged(BluetoothStateChangedArgs args)
        {
            if (new[] { BluetoothState.On, BluetoothState.Off }.Contains(args.NewState))
            {
                _eventAggregator.GetEvent<BleStateChangedEvent>().Publish(args.NewState);
            }
        }

        /// <summary>
        /// Reflects only the single current controller, not devices that sit in
        /// ConnectedControllers because of blinking.
        /// </summary>
        public bool IsConnected => ConnectedController != null;

        public bool IsBleOn => _ble.IsOn;

        public bool IsScanning => _adapter.IsScanning;

        public IDevice ConnectedController { get; private set; }
        public ICollection<IDevice> ConnectedControllers { get; }

        /// <summary>
        /// Starts from every discovered device whose controller type is recognized.
        /// </summary>
        public ICollection<IDevice> GetKnownControllers()
        {
            var returnValue = _adapter.DiscoveredDevices
                .Where(d => DeviceUtils.GetControllerType(d) != ControllerTypes.Unknown)
                .ToList();

            // Only when IsAdminApp is set and the user is not IsGod is the list narrowed to
            // configuration-supported types; otherwise recognized but unsupported types stay in
            // the list.
            if (Syrovio.IsAdminApp && !_userService.IsGod)
            {
                returnValue = returnValue
                    .Where(d => _appConfigurationService.IsControllerTypeSupported(DeviceUtils.GetControllerType(d))).ToList();
            }

            return returnValue;
        }

        public async Task<string> GetControllerSerialNumberAsync(IDevice device)
        {
            var parameterFactory = new BleParameters.ParameterFactory(device);

            var serialNumberParameter = parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber);

            // GetAsync yields a tuple; its first item is not checked and only the value in Item2
            // is returned.
            return (await serialNumberParameter.GetAsync(false)).Item2;
        }

        private Contracts.ILogger Logger => Helpers.Logger.Current;

        /// <summary>
        /// Reports 0 when the adapter's list is null.
        /// </summary>
        public int DiscoveredDevices => _adapter.DiscoveredDevices?.Count ?? 0;

        #region Private

        /// <summary>
        /// The flag is true from the adapter's timeout event and false from an explicit stop, so
        /// listeners can tell them apart; both cases publish the same BleScanEndedEvent.
        /// </summary>
        private void PublishScanTimeoutElapsed(bool isTriggeredByTimeout)
        {
            var message = new ScanningForControllersEndedMessage(isTriggeredByTimeout);
            _eventAggregator.GetEvent<BleScanEndedEvent>().Publish(message);
            Console.WriteLine($"\n  Ble Scan => TimeOut ({DateTime.Now:HH:mm:ss.fff})\n");
        }

        /// <summary>
        /// Discovery is published only for controller types that are both recognized and supported
        /// by the configuration.
        /// </summary>
        private void OnDeviceDiscovered(IDevice device)
        {
            var controllerType = DeviceUtils.GetControllerType(device);

            if (controllerType != ControllerTypes.Unknown && _appConfigurationService.IsControllerTypeSupported(controllerType))
            {
                var message = new ControllerDiscoveredMessage(device, controllerType);
                _eventAggregator.GetEvent<ControllerDiscoveredEvent>().Publish(message);
            }
        }

        private async Task OnDeviceAdvertised(IDevice device)
        {
            // Computed once before the loop; updates are published only for devices the adapter
            // already lists, so an advertisement from a device not yet in that list publishes
            // nothing here.
            bool isDeviceAlreadyDiscovered = _adapter.DiscoveredDevices.Any(x => x.Id == device.Id);
            var controllerType = DeviceUtils.GetControllerType(device);

            if (controllerType != ControllerTypes.Unknown && _appConfigurationService.IsControllerTypeSupported(controllerType))
            {
                foreach (var AdvRecord in device.AdvertisementRecords)
                {
                    if (AdvRecord.Type == AdvertisementRecordType.ManufacturerSpecificData)
                    {
                        if (isDeviceAlreadyDiscovered)
                        {
                            // A record is parsed only when it has at least 23 bytes and fixed
                            // marker bytes at offsets 0, 1 and 18; the length check keeps every
                            // read up to index 22 in range.
                            if (AdvRecord.Data != null && AdvRecord.Data.Length > 22 && AdvRecord.Data[0] == (Byte)12 && AdvRecord.Data[1] == (Byte)5 && AdvRecord.Data[18] == (Byte)173)
                            {
                                // Little-endian 16-bit value with byte 21 as the low byte and byte
                                // 22 as the high byte; for example 0x34 and 0x12 give 0x1234,
                                // which is 4660.
                                ushort energyDelta = (ushort)(AdvRecord.Data[21] + ((AdvRecord.Data[22]) << 8));

                                // Bytes 2 to 4 and bytes 5 to 7 each become a three-part Version,
                                // so bytes 1, 4, 0 give 1.4.0; bytes 8 and 9 are passed on
                                // unchanged.
                                var message = new ControllerAdvDataUpdateMessage(device, new Version(AdvRecord.Data[2], AdvRecord.Data[3], AdvRecord.Data[4]), new Version(AdvRecord.Data[5], AdvRecord.Data[6], AdvRecord.Data[7]), AdvRecord.Data[8], AdvRecord.Data[9], energyDelta);
                                _eventAggregator.GetEvent<ControllerAdvDataUpdateEvent>().Publish(message);
                                Console.WriteLine($"\n  Ble Scan => Publish Extended Data of { device.Name} ({DateTime.Now:HH:mm:ss.fff})\n");
                            }
                        }
                    }
                }
            }
        }

        private async Task OnDeviceConnected(IDevice device)
        {
            // Consumes the pending entry, so a second connected event for the same ID falls
            // through to the else branch.
            var foundInPendingDevices = RemoveFromConnectionList(device.Id);

            if (foundInPendingDevices)
            {
                // Connections made for direct commands do not replace the current controller and
                // raise no connected event.
                if (!PendingDirectCommandControllers.Contains(device))
                {
                    ConnectedController = device;
                    _eventAggregator.GetEvent<ControllerConnectedEvent>().Publish(device);
                }
            }
            else if (ConnectedController == null || device.Id != ConnectedController.Id)
            {
                // A connection this service did not request, and which is not the current
                // controller, is disconnected; a repeated event for the current controller is
                // ignored.
                await DisconnectControllerAsync(device);
            }
        }

        private void OnDeviceDisconnected(IDevice device)
        {
            // Read before removal, because RemoveDisconnectedDevice clears ConnectedController and
            // the check would then always be false.
            var wasConnectedDevice = IsConnectedDevice(device);
            RemoveDisconnectedDevice(device);
            RemoveFromConnectionList(device.Id);

            if (wasConnectedDevice)
            {
                _eventAggregator.GetEvent<ControllerDisconnectedEvent>().Publish(device);
            }

            Console.WriteLine(" => Device '" + device.Name + "' DISCONNECTED");
        }

        /// <summary>
        /// Unlike a disconnect, a lost connection publishes ControllerLostEvent for any device,
        /// current controller or not, and leaves the pending ID list unchanged.
        /// </summary>
        private void OnDeviceLost(IDevice device)
        {
            RemoveDisconnectedDevice(device);
            _eventAggregator.GetEvent<ControllerLostEvent>().Publish(device);
            Console.WriteLine(" => Device '" + device.Name + "' LOST CONNECTION");
        }

        /// <summary>
        /// Clears the device from the direct set, the blink set and the current-controller slot;
        /// pending IDs are handled by the callers.
        /// </summary>
        private void RemoveDisconnectedDevice(IDevice device)
        {
            if (PendingDirectCommandControllers.Contains(device))
            {
                PendingDirectCommandControllers.Remove(device);
            }

            if (ConnectedControllers.Contains(device))
            {
                ConnectedControllers.Remove(device);
            }

            if (IsConnectedDevice(device))
            {
                ConnectedController = null;
            }
        }

        /// <summary>
        /// Compares by Id and returns false when there is no current controller.
        /// </summary>
        private bool IsConnectedDevice(IDevice device) => ConnectedController?.Id.Equals(device.Id) ?? false;

        #endregion

        /// <summary>
        /// scanTimeout is handed to the adapter in milliseconds, while the queued start command
        /// itself is limited to 5000 ms.
        /// </summary>
        public async Task StartScanningForControllersAsync(ScanMode scanMode = ScanMode.LowPower, int scanTimeout = 10000)
        {
            var scanExecuted = await _bleCommandQueue.EnqueueCommand(() =>
             {
                 // Returning false when a scan is already running means no BleScanStartedEvent is
                 // published for this call.
                 if (_adapter.IsScanning)
                 {
                     return Task.FromResult(false);
                 }

                 try
                 {
                     _adapter.ScanMode = scanMode;
                     _adapter.ScanTimeout = scanTimeout;
                     // The scan is started without awaiting it, so the queued command completes as
                     // soon as the scan has been launched.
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
             },
             "Start scan", 5000);

            if (scanExecuted)
            {
                _eventAggregator.GetEvent<BleScanStartedEvent>().Publish();
            }

            // Logged whether or not the scan was actually started.
            Console.WriteLine($"\n  Ble Scan => Start ({DateTime.Now:HH:mm:ss.fff})\n");
        }

        public async Task StopScanningForControllersAsync()
        {
            await _bleCommandQueue.EnqueueCommand(async () =>
             {
                 await _adapter.StopScanningForDevicesAsync();
             },
             "Stop scan", 5000);

            // Scan-ended is published with false after every stop request, even when no scan was
            // running.
            PublishScanTimeoutElapsed(false);
            Console.WriteLine($"\n  Ble Scan => Stop ({DateTime.Now:HH:mm:ss.fff})\n");
        }

        #region Internal Authentication

        /// <summary>
        /// Connects straight through the adapter, bypassing the command queue, and performs no
        /// authentication.
        /// </summary>
        public async Task<(bool, IPcsParameterHandler)> DirectBtConnectionAsync(IDevice device)
        {
            IPcsParameterHandler parameterHandler = null;
            var isConnected = false;

            // Marking the device as direct keeps OnDeviceConnected from turning it into the
            // current controller.
            if (!PendingDirectCommandControllers.Contains(device))
            {
                PendingDirectCommandControllers.Add(device);
            }

            try
            {
                isConnected = _adapter.ConnectedDevices.Contains(device);

                // The adapter connect is skipped when the device is already in the blink set, is
                // the current controller, or is listed by the adapter as connected.
                if (!ConnectedControllers.Contains(device) && !IsConnectedDevice(device) && !isConnected)
                {
                    // The pending ID is registered before connecting so OnDeviceConnected accepts
                    // the connection instead of disconnecting it.
                    if (!PendingToConnectControllers.Contains(device.Id))
                    {
                        PendingToConnectControllers.Add(device.Id);
                    }

                    await _adapter.ConnectToDeviceAsync(device);
                }

                // Re-read after the connect attempt; the adapter's connected list decides the
                // result.
                isConnected = _adapter.ConnectedDevices.Contains(device);

                if (!isConnected)
                {
                    // Connection has failed so remove device pending
                    PendingDirectCommandControllers.Remove(device);
                }

                if (isConnected)
                {
                    // A parameter handler is returned only for a connected device; otherwise the
                    // second item is null.
                    parameterHandler = new PcsParameterHandler(device, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                isConnected = false;
            }

            // The direct mark is removed on every path, including after an exception, so later
            // connected events for this device are handled normally.
            PendingDirectCommandControllers.Remove(device);

            return (isConnected, parameterHandler);
        }

        /// <summary>
        /// Repeats connect plus authentication until both succeed or the counter runs out.
        /// </summary>
        public async Task<(bool, IPcsParameterHandler)> DirectSecureConnectionAsync(IDevice device, string password = "", CancellationTokenSource cancellationToken = null, UserType userType = UserType.Admin)
        {
            // Attempt counter; for example, two failed authentications followed by a success go 3
            // to 2 to 1, then succeed on the third try and leave the loop.
            int RetryConnection = 3;
            var isSuccessful = false;
            var isConnected = false;
            var isAuthenticated = false;
            IPcsParameterHandler parameterHandler = null;

            //Try to connect device
            while (RetryConnection > 0 && !isSuccessful)
            {

                //First success condition
                //Device is connected or not
                if (!PendingDirectCommandControllers.Contains(device))
                {
                    PendingDirectCommandControllers.Add(device);
                }

                try
                {
                    isConnected = _adapter.ConnectedDevices.Contains(device);

                    if (!ConnectedControllers.Contains(device) && !IsConnectedDevice(device) && !isConnected)
                    {
                        if (!PendingToConnectControllers.Contains(device.Id))
                        {
                            PendingToConnectControllers.Add(device.Id);
                        }

                        await _adapter.ConnectToDeviceAsync(device);
                    }

                    //Check if device is now connected to start process to pass ID
                    isConnected = _adapter.ConnectedDevices.Contains(device);

                    if (isConnected)
                    {
                        // A new handler is made on each attempt, and the last one is returned even
                        // when authentication failed.
                        parameterHandler = new PcsParameterHandler(device, null);

                        //Try to authentify the controller
                        isAuthenticated = await DirectAuthenticationAsync(parameterHandler, device, password, userType);
                    }

                    // Success needs both a connection and authentication; either one failing
                    // triggers another attempt.
                    isSuccessful = isConnected && isAuthenticated;
                    RetryConnection--;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    isConnected = false;
                    isAuthenticated = false;
                    isSuccessful = false;
                }

                // The direct mark is cleared after each attempt and set again at the start of the
                // next.
                PendingDirectCommandControllers.Remove(device);

            }

            return (isSuccessful, parameterHandler);
        }

        /// <summary>
        /// Requests a challenge with token 0 and branches on the controller's answer. Already
        /// authenticated succeeds at once; a default or custom password request continues with a
        /// hashed response; every other answer fails.
        /// </summary>
        public async Task<bool> DirectAuthenticationAsync(IPcsParameterHandler parameterHandler, IDevice device, string password = "", UserType userType = UserType.Admin)
        {

            ulong token = 0;
            var packageChallengeRequest = new GetChallengePackage(parameterHandler)
            {
                UserType = userType,
                Token = token
            };

            try
            {
                await packageChallengeRequest.GetAsync(true);
                switch (packageChallengeRequest.Answer)
                {

                    case AnswerType.Authenticated:
                        return true;

                    case AnswerType.WaitingDefaultPassword:
                        // The controller's nonce is passed on so it can be hashed together with a
                        // fresh client nonce.
                        return await TrySecureConnectionWithPassword(parameterHandler, userType, packageChallengeRequest.ScNonce, AuthenticationUtils.DefaultPassword);

                    case AnswerType.WaitingCustomPassword:
                        // A custom password goes through EncryptPwd before hashing, whereas the
                        // default password is used as AuthenticationUtils supplies it.
                        return await TrySecureConnectionWithPassword(parameterHandler, userType, packageChallengeRequest.ScNonce, DeviceUtils.EncryptPwd(password));

                    case AnswerType.ChallengeForAdminButNoPasswordSet:
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Any exception during the exchange counts as a failed authentication.
                return false;
            }
        }

        /// <summary>
        /// Connects via DirectBtConnectionAsync, then writes the identify parameter as one byte;
        /// the connection is left open after the write.
        /// </summary>
        public async Task<bool> DirectIdentifyAsync(IDevice device, IdentifyParameters parameter)
        {
            var msgSended = false;
            var (connectionSuccessful, _) = await DirectBtConnectionAsync(device);

            if (connectionSuccessful)
            {
                IService serv = await device.GetServiceAsync(UuidRegistry.Gatt.Service.DeviceIdentification);
                var identifyDevice = await serv.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.IdentifyDevice);

                // The enum value is sent as a single byte, and the method's result is the write's
                // own success flag.
                msgSended = await identifyDevice.WriteAsync(new List<byte>() { (byte)parameter }.ToArray());
            }

            return msgSended;
        }


        /// <summary>
        /// Builds the challenge response from a random client nonce and a hash of the user type,
        /// both nonces and the password bytes.
        /// </summary>
        private async Task<bool> TrySecureConnectionWithPassword(IPcsParameterHandler parameterHandler, UserType userType, ulong scNonce, byte[] password)
        {
            ulong crNonce = AuthenticationUtils.GetRandomBytes();
            byte[] hash = AuthenticationUtils.GetHash(userType, crNonce, scNonce, password);

            var packageChallengeResponseSend = new SendChallengeResponsePackage(parameterHandler)
            {
                UserType = userType,
                HashBytes = hash,
                CrNonce = crNonce
            };

            try
            {
                await packageChallengeResponseSend.GetAsync(true);
                // A returned token of 0 is treated as a rejected password.
                return packageChallengeResponseSend.Token != 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Disconnects only devices that are not the current controller; for the current controller
        /// nothing is sent, and the result is false while the adapter still lists it as connected.
        /// </summary>
        public async Task<bool> DirectDisconnectionAsync(IDevice device)
        {
            try
            {
                if (!IsConnectedDevice(device))
                {
                    await _adapter.DisconnectDeviceAsync(device);
                }

                return !_adapter.ConnectedDevices.Contains(device);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Probes an admin challenge without answering it.
        /// </summary>
        public async Task<(bool, AnswerType)> DirectCheckAdminTypeAuthenticationAsync(IPcsParameterHandler parameterHandler)
        {
            ulong token = 0;
            var packageChallengeRequest = new GetChallengePackage(parameterHandler)
            {
                UserType = UserType.Admin,
                Token = token
            };

            try
            {
                var (success, _) = await packageChallengeRequest.GetAsync(true);
                // The flag is true only when the request succeeded and the controller is waiting
                // for a default or custom password; the raw answer is returned alongside it.
                return (success && (packageChallengeRequest.Answer == AnswerType.WaitingDefaultPassword || packageChallengeRequest.Answer == AnswerType.WaitingCustomPassword), packageChallengeRequest.Answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // An exception is reported as a failure with ControllerLocked as the answer.
                return (false, AnswerType.ControllerLocked);
            }
        }

        #region External Connection

        /// <summary>
        /// Stops scanning, registers the pending ID, then connects through the queue with a 10 s
        /// limit. attemptsNumber does not drive a retry here; it is only forwarded in the error
        /// event.
        /// </summary>
        public async Task ConnectControllerAsync(IDevice device, int attemptsNumber = 2)
        {
            await StopScanningForControllersAsync().ConfigureAwait(false);

            if (!PendingToConnectControllers.Contains(device.Id))
            {
                PendingToConnectControllers.Add(device.Id);
            }

            try
            {
                await _bleCommandQueue.EnqueueCommand(async () =>
                {

                    // For a device that is already connected, OnDeviceConnected runs directly; the
                    // pending ID just added is consumed, and the device becomes the current
                    // controller with a fresh connected event unless it is marked for direct work.
                    if (ConnectedControllers.Contains(device) || IsConnectedDevice(device))
                    {
                        await OnDeviceConnected(device);
                        return;
                    }

                    try
                    {
                        await _adapter.ConnectToDeviceAsync(device).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // Adapter failures inside the command publish a connection-error event
                        // instead of propagating, so the outer catches only see errors raised by
                        // the queue itself.
                        Logger.Debug("Unable to connect to controller" + device.Name);
                        var args = new DeviceAttempts
                        {
                            Device = device,
                            AttemptsNumber = attemptsNumber
                        };
                        _eventAggregator.GetEvent<ControllerConnectionErrorEvent>().Publish(args);
                    }
                }, "Connect", 10000).ConfigureAwait(false);
            }
            catch (TimeoutException timeoutException)
            {
                // A TimeoutException escaping the queued command is handled like a lost
                // connection: state is cleared and ControllerLostEvent is published.
                Track.TrackError(timeoutException, GetType().Name, "Connect timeout");

                OnDeviceLost(device);
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, "Connect");

                OnDeviceLost(device);
            }
        }

        public async Task DisconnectControllerAsync(IDevice device)
        {
            await StopScanningForControllersAsync();
            // Removing the pending ID first means a late connected event for this device is
            // answered with a disconnect rather than accepted.
            RemoveFromConnectionList(device.Id);

            try
            {
                await _bleCommandQueue.EnqueueCommand(async () =>
                {
                    await _adapter.DisconnectDeviceAsync(device);
                },
                "Disconnect", 5000);
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, "Disconnect");
                ServiceUtils.GetService<IUserDialogs>();
            }
        }

        /// <summary>
        /// Runs inside the queue: a device already marked for direct work is skipped; otherwise it
        /// is connected if needed, added to the blink set and sent the on command.
        /// </summary>
        public async Task StartBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForControllersAsync();
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                if (PendingDirectCommandControllers.Contains(device))
                {
                    return;
                }

                PendingDirectCommandControllers.Add(device);

                if (!ConnectedControllers.Contains(device))
                {
                    if (!IsConnectedDevice(device))
                    {
                        await _adapter.ConnectToDeviceAsync(device);
                    }

                    // Membership here is what StopBlinkDeviceAsync checks before sending the off
                    // command.
                    ConnectedControllers.Add(device);
                }

                PendingDirectCommandControllers.Remove(device);

                await WriteBlinkCommandAsync(device, true);
            },
            "Start Blink", 5000);
        }

        /// <summary>
        /// Sends the off command only for devices in the blink set, then disconnects unless the
        /// device is the current controller, so blinking the current controller keeps its
        /// connection.
        /// </summary>
        public async Task StopBlinkDeviceAsync(IDevice device)
        {
            await StopScanningForControllersAsync();
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                if (ConnectedControllers.Contains(device))
                {
                    await WriteBlinkCommandAsync(device, false);
                    ConnectedControllers.Remove(device);
                }

                if (!IsConnectedDevice(device))
                {
                    Logger.Debug("Have to disconnect " + device.Name);
                    await _adapter.DisconnectDeviceAsync(device);
                }
            },
            "Stop Blink", 5000);
        }

        /// <summary>
        /// Writes one byte to the identify characteristic: 1 to start blinking, 0 to stop.
        /// </summary>
        private static async Task WriteBlinkCommandAsync(IDevice device, bool enabled)
        {
            var deviceIdentificationService = await device.GetServiceAsync(UuidRegistry.Gatt.Service.DeviceIdentification);

            var identifyDevice = await deviceIdentificationService
                .GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.IdentifyDevice);

            await identifyDevice.WriteAsync(new List<byte>() { (byte)(enabled ? 1 : 0) }.ToArray());
        }

        /// <summary>
        /// Registers the ID before connecting so OnDeviceConnected accepts the connection; the
        /// adapter's task is returned directly without using the command queue.
        /// </summary>
        public Task ConnectToDeviceByIdAsync(Guid deviceId, CancellationToken token)
        {
            if (!PendingToConnectControllers.Contains(deviceId))
            {
                PendingToConnectControllers.Add(deviceId);
            }

            return _adapter.ConnectToKnownDeviceAsync(deviceId, cancellationToken: token);
        }

        /// <summary>
        /// Returns true only when the ID was present and removed, which is how OnDeviceConnected
        /// tells requested connections apart from others.
        /// </summary>
        public bool RemoveFromConnectionList(Guid deviceId)
        {
            try
            {
                if (PendingToConnectControllers.Contains(deviceId))
                {
                    return PendingToConnectControllers.Remove(deviceId);
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The RSSI refresh goes through the same command queue as the other adapter commands, with
        /// a 5000 ms limit.
        /// </summary>
        public async Task UpdateDeviceRssiAsync(IDevice device)
        {
            await _bleCommandQueue.EnqueueCommand(async () =>
            {
                await device.UpdateRssiAsync();
            },
            "UpdateRssi", 5000);
        }
        #endregion
    }

    /// <summary>
    /// Treats two devices as equal when their Id values match, which is what both device sets rely
    /// on for membership.
    /// </summary>
    public class DeviceComparer : IEqualityComparer<IDevice>
    {
        public bool Equals(IDevice x, IDevice y) => x.Id.Equals(y.Id);

        public int GetHashCode(IDevice obj) => obj.Id.GetHashCode();
    }
}
