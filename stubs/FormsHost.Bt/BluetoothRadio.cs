// Stand-in for the phone's Bluetooth LE radio (Plugin.BLE's Android implementation, which PlatformMvxApp registers as
// CrossBluetoothLE.Current): it is on, and its scan finds the controllers the environment setting SYROVIO_BT_CONTROLLERS
// names: "type,name,password,errors" each, ';' between them, e.g. "DaliEcoBt,Office,1234,4;LuxEyeDali,Hall". Each is a
// simulated controller of 002's demo mode (the ControllerMock of that type, see DemoMode/Controllers), reached through
// the radio (so the app does not take it for its demo mode), programmed (not factory-new), holding the user password as
// the app writes one (none when empty) and reporting the errors (a bit per ErrorIndex: 1 DALI short circuit, 2 disturbed
// DALI line, 4 no DALI device, 8 lamp failure). A controller keeps its state for the run and its id from its type and
// name. The setting is read at each scan.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Utils;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace FormsHost.Bt
{
    public class BluetoothRadio : IBluetoothLE, IAdapter
    {
        public const string ControllersSetting = "SYROVIO_BT_CONTROLLERS";

        /// <summary>How soon after the scan's start the controllers' advertisements are received.</summary>
        private const int AdvertisingInterval = 200;

        /// <summary>The signal of the first controller the setting names; each further one is weaker.</summary>
        private const int Rssi = -50;

        private readonly Dictionary<string, Controller> _controllers = new Dictionary<string, Controller>();
        private readonly List<IDevice> _discoveredDevices = new List<IDevice>();
        private readonly List<IDevice> _connectedDevices = new List<IDevice>();

        /// <summary>The scan's course (its timeout, its stop), as over a radio that finds nothing.</summary>
        private readonly NoRadioAdapter _scan = new NoRadioAdapter();

        #region IBluetoothLE

        /// <summary>The radio stays on.</summary>
        public event EventHandler<BluetoothStateChangedArgs> StateChanged { add { } remove { } }

        public bool IsAvailable => true;

        public bool IsOn => true;

        public IAdapter Adapter => this;

        #endregion

        #region IAdapter

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public event EventHandler<DeviceEventArgs> DeviceConnected;

        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        /// <summary>A simulated controller stays in reach.</summary>
        public event EventHandler<DeviceEventArgs> DeviceConnectionLost { add { } remove { } }

        public event EventHandler ScanTimeoutElapsed
        {
            add => _scan.ScanTimeoutElapsed += value;
            remove => _scan.ScanTimeoutElapsed -= value;
        }

        public bool IsScanning => _scan.IsScanning;

        public int ScanTimeout
        {
            get => _scan.ScanTimeout;
            set => _scan.ScanTimeout = value;
        }

        public ScanMode ScanMode { get; set; } = ScanMode.LowPower;

        public IReadOnlyList<IDevice> DiscoveredDevices => _discoveredDevices;

        public IReadOnlyList<IDevice> ConnectedDevices => _connectedDevices;

        /// <summary>
        /// Finds the controllers the setting names (those not connected advertise) and ends after ScanTimeout.
        /// </summary>
        public async Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions = null, Func<IDevice, bool> deviceFilter = null, CancellationToken cancellationToken = default)
        {
            if (IsScanning)
            {
                return;
            }

            _discoveredDevices.Clear();
            var scan = _scan.StartScanningForDevicesAsync(scanFilterOptions, deviceFilter, cancellationToken);
            await Task.Delay(Math.Min(AdvertisingInterval, ScanTimeout));
            foreach (var controller in Controllers().Where(c => IsScanning && c.State == DeviceState.Disconnected && (deviceFilter?.Invoke(c) ?? true)))
            {
                Raise(DeviceAdvertised, controller);
                if (!_discoveredDevices.Contains(controller))
                {
                    _discoveredDevices.Add(controller);
                    Raise(DeviceDiscovered, controller);
                }
            }

            await scan;
        }

        public Task StopScanningForDevicesAsync() => _scan.StopScanningForDevicesAsync();

        /// <summary>Connects a controller in reach; the app hears of the connection before the call ends.</summary>
        public async Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            if (!(device is Controller controller) || !_controllers.ContainsValue(controller))
            {
                throw new DeviceConnectionException($"The device {device.Name} is not in reach.");
            }

            if (!_connectedDevices.Contains(controller))
            {
                controller.State = DeviceState.Connected;
                _connectedDevices.Add(controller);
                await RaiseAsync(DeviceConnected, controller);
            }
        }

        public async Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is Controller controller && _connectedDevices.Remove(controller))
            {
                controller.State = DeviceState.Disconnected;
                await RaiseAsync(DeviceDisconnected, controller);
            }
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken = default)
        {
            var controller = Controllers().FirstOrDefault(c => c.Id == deviceGuid);
            if (controller == null)
            {
                throw new DeviceConnectionException($"The device {deviceGuid} is not in reach.");
            }

            await ConnectToDeviceAsync(controller, cancellationToken);
            return controller;
        }

        #endregion

        /// <summary>Raises the event on the main thread, as the phone's radio reports.</summary>
        private void Raise(EventHandler<DeviceEventArgs> handler, IDevice device)
        {
            var __ = RaiseAsync(handler, device);
        }

        private Task RaiseAsync(EventHandler<DeviceEventArgs> handler, IDevice device)
        {
            var raised = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Host.Post(() =>
            {
                try
                {
                    handler?.Invoke(this, new DeviceEventArgs { Device = device });
                }
                finally
                {
                    raised.SetResult(true);
                }
            });
            return raised.Task;
        }

        /// <summary>The controllers the setting names now, each built once.</summary>
        private IEnumerable<Controller> Controllers()
        {
            var entries = (Environment.GetEnvironmentVariable(ControllersSetting) ?? string.Empty)
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var entry in entries)
            {
                if (!_controllers.TryGetValue(entry, out var controller))
                {
                    _controllers[entry] = controller = CreateController(entry.Split(',', StringSplitOptions.TrimEntries), Rssi - 10 * _controllers.Count);
                }

                yield return controller;
            }
        }

        private static Controller CreateController(string[] fields, int rssi)
        {
            var type = Enum.Parse<ControllerTypes>(fields[0], true);
            var name = fields.Length > 1 && fields[1] != string.Empty ? fields[1] : type.ToString();
            var password = fields.Length > 2 ? fields[2] : string.Empty;
            var errors = fields.Length > 3 && fields[3] != string.Empty ? byte.Parse(fields[3]) : (byte)0;

            var state = password == string.Empty ? 0 : ControllerMock.ControllerInfoStates.HasUserPassword;
            var id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{type},{name}")));
            ControllerMock controller;
            switch (type)
            {
                case ControllerTypes.LuxEyeDali:
                    controller = new LuxEyeDaliControllerMock(state, name, id, rssi);
                    break;
                case ControllerTypes.LuxEyeSwitch:
                    controller = new LuxEyeSwitchControllerMock(state, name, id, rssi);
                    break;
                case ControllerTypes.DaliEcoBt:
                    controller = new DaliEcoBtControllerMock(state, name, id, rssi);
                    break;
                case ControllerTypes.DaliAcuBt:
                    controller = new DaliAcuBtControllerMock(state, name, id, rssi);
                    break;
                case ControllerTypes.DaliEcoRtcBt:
                    controller = new DaliEcoRtcBtControllerMock(state, name, id, rssi);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, "No simulated controller of this type");
            }

            controller.InitializePropertiesDictionary();
            controller.ControllerData.ControllerErrors = errors;
            if (password != string.Empty)
            {
                // as the app sets it: a flag, then the password encrypted
                controller.ControllerData.SetDataForTopicIdAndPropertyId(TopicIds.ControllerInfo, (byte)ControllerInfoPropertyIds.UserPassword,
                    new byte[] { 1 }.Concat(DeviceUtils.EncryptPwd(password)).ToArray());
            }

            controller.AdvertisementRecords.Add(new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData,
                ManufacturerData(controller.ControllerData, (byte)state)));
            return new Controller(controller);
        }

        /// <summary>
        /// The controller's advertised data as the scanner reads it: marks 12, 5 (bytes 0, 1) and 173 (byte 18), the
        /// firmware and Bluetooth firmware versions (bytes 2-4, 5-7), the remaining free access time (8), the state
        /// flags (9) and the configuration's integrity hash (21, 22).
        /// </summary>
        private static byte[] ManufacturerData(ControllerDataMock controllerData, byte states)
        {
            var fw = controllerData.ControllerFwVersion;
            var data = new byte[23];
            data[0] = 12;
            data[1] = 5;
            data[2] = data[5] = (byte)fw.Major;
            data[3] = data[6] = (byte)fw.Minor;
            data[4] = data[7] = (byte)Math.Max(fw.Build, 0);
            data[9] = states;
            data[18] = 173;
            return data;
        }
    
        /// <summary>A simulated controller as the radio reaches it: connected while the app holds a connection to it.</summary>
        private sealed class Controller : IDevice
        {
            private readonly ControllerMock _controller;

            public Controller(ControllerMock controller)
            {
                _controller = controller;
            }

            public Guid Id => _controller.Id;

            public string Name => _controller.Name;

            public int Rssi => _controller.Rssi;

            public object NativeDevice => null;

            public DeviceState State { get; set; } = DeviceState.Disconnected;

            public IList<AdvertisementRecord> AdvertisementRecords => _controller.AdvertisementRecords;

            public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) => _controller.GetServicesAsync(cancellationToken);

            public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => _controller.GetServiceAsync(id, cancellationToken);

            public Task<bool> UpdateRssiAsync() => _controller.UpdateRssiAsync();

            public Task<int> RequestMtuAsync(int requestValue) => _controller.RequestMtuAsync(requestValue);

            public bool UpdateConnectionInterval(ConnectionInterval interval) => _controller.UpdateConnectionInterval(interval);

            public void Dispose()
            {
            }
        }
    }
}
