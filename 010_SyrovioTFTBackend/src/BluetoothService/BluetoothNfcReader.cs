/*
 * Drives an external RFID reader over Bluetooth LE: it scans for devices whose advertisement
 * records match known payloads, connects, and for the detected reader type picks a protocol helper
 * (lib) plus write and read characteristics. A command goes SendCommand → SendBluetoothMessage →
 * SendMessageAsync. onReadValueUpdated gathers notification chunks in the shared response queue
 * until lib reports the reply complete, and WaitForTheBluetoothResponse polls that flag through
 * Execute. DetectTag runs ScanTagAsync in the background; it repeats an inventory command, builds
 * the tag id and sets the ISO 15693 protocol extension flag. initBTService must have run on
 * connection before any command, and the static Token is checked at each step, so cancelling it
 * aborts pending work with OperationCanceledException.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.BluetoothService.Exceptions;
using Syrovio.TFTBackend.BluetoothService.RFIDReader;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.Exceptions;
using Syrovio.TFTBackend.NfcService.ISOStandard;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Plugin.BLE;

namespace Syrovio.TFTBackend.BluetoothService
{
    /// <summary>
    /// One instance holds a single ConnectedDevice together with its characteristics, and serves
    /// both the device-side interface (scan, connect, events) and the command interface.
    /// </summary>
    public class BluetoothNfcReader : IBluetoothReader, INfcCommunication
    {

        #region variable

        readonly IAdapter _adapter;
        readonly IBluetoothLE _bluetoothLe;
        /// <summary>
        /// Hex id of the last tag found by SendInventoryCommand. It is reset to null at the start
        /// of each inventory, so it stays null when no tag answered; SendCommand needs it non-null
        /// before it reconnects a ZHAGA reader.
        /// </summary>
        private string tagId;
        /// <summary>
        /// Reader-specific encoder and parser chosen in initBTService; until a connection has been
        /// set up it is null, so commands end in BluetoothReaderException after their retries.
        /// </summary>
        private IBluetoothLib lib = null;
        /// <summary>
        /// Device last configured by initBTService; SendCommand reconnects to it and
        /// OnDeviceConnectionLost disposes and clears it.
        /// </summary>
        private IDevice _bleDevice = null;
        /// <summary>
        /// Shared reply buffer: SendBluetoothMessage resets it, onReadValueUpdated fills it and
        /// sets IsCompleted, and WaitForTheBluetoothResponse parses it.
        /// </summary>
        private IResponseQueue _responseQueue;
        private IService BTservice = null;
        /// <summary>
        /// Total time ScanTagAsync lets Execute keep repeating the inventory command before it
        /// reports that no tag was found.
        /// </summary>
        private TimeSpan waitTimeForScan = new TimeSpan(0, 0, 20);
        /// <summary>
        /// Both characteristics are looked up per reader type in initBTService; the write one is
        /// looked up again by SendMessageAsync after failed writes.
        /// </summary>
        private ICharacteristic WriteCharacteristic = null;
        private ICharacteristic ReadCharacteristic = null;
        public NfcReaderType ReaderType { get; } = NfcReaderType.Bluetooth;
        public BluetoothDataTypes.RFIDReader RFIDReaderType { get; set; } = BluetoothDataTypes.RFIDReader.NONE;
        /// <summary>
        /// Static, so every instance shares it; DetectTag replaces it and CancelReaderToken
        /// cancels, disposes and clears it.
        /// </summary>
        public static CancellationTokenSource SourceToken;
        /// <summary>
        /// Before the first DetectTag this is the default token, which is never cancelled, so
        /// commands can run without a scan having started.
        /// </summary>
        public static CancellationToken Token;
        private Task ScanTagAsyncTask;
        private AutoResetEvent resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Advertisement payloads compared byte for byte by FilterDevices and GetRFIDReaderType.
        /// Arrays for the same reader differ in length (16, 20 or 38 bytes), so each is matched on
        /// its own, and TertiumL2UIDAndroid and ZhagaUIDAndroid hold identical bytes and are told
        /// apart only by record type.
        /// </summary>
        private readonly byte[] TertiumUID = new byte[]
        {
            0x17, 0x5F, 0x8F, 0x23, 0xA5, 0x70, 0x49, 0xBD, 0x96, 0x27, 0x81, 0x5A, 0x6A, 0x27, 0xDE, 0x2A
        };
        private readonly byte[] TertiumL2UIDAndroid = new byte[]
        {
            0x3C, 0xC3, 0x00, 0x01, 0xCB, 0x91, 0x49, 0x47, 0xBD, 0x12, 0x80, 0xD2, 0xF0, 0x53, 0x5A, 0x30
        };
        private readonly byte[] TertiumL2UIDIOS = new byte[]
        {
             0x18, 0x0F, 0x18, 0x0A, 0x3C, 0xC3, 0x00, 0x01, 0xCB, 0x91, 0x49, 0x47, 0xBD, 0x12, 0x80, 0xD2, 0xF0, 0x53, 0x5A, 0x30
        };
        private readonly byte[] ZhagaUIDAndroid = new byte[]
        {
            0x3C, 0xC3, 0x00, 0x01, 0xCB, 0x91, 0x49, 0x47, 0xBD, 0x12, 0x80, 0xD2, 0xF0, 0x53, 0x5A, 0x30
        };
        private readonly byte[] ZhagaUIDIOS = new byte[]
        {
                0x2D, 0x8F, 0x46, 0x60, 0x8A, 0xCB, 0x11, 0xEA, 0xAB, 0x12, 0x08, 0x00, 0x20, 0x0C, 0x9A, 0x66, 0x18, 0x01, 0x18, 0x0A, 0x18, 0x0F, 0x3C, 0xC3, 0x00, 0x01, 0xCB, 0x91, 0x49, 0x47, 0xBD, 0x12, 0x80, 0xD2, 0xF0, 0x53, 0x5A, 0x30
        };
        /// <summary>
        /// A complete 16-bit UUID record equal to these bytes makes GetRFIDReaderType report ZHAGA
        /// instead of TERTIUML2 for a device advertising TertiumL2UIDAndroid.
        /// </summary>
        private readonly byte[] IphoneZhaga16bit = new byte[]
        {
             0x18,0x0F
        };
        /// <summary>
        /// Longest wait for one command's full reply; within it Execute checks the queue every 10
        /// ms.
        /// </summary>
        TimeSpan waitTimeForBluetoothResponse = new TimeSpan(0, 0, 5);
        /// <summary>
        /// Caps tries for the write-characteristic lookup and, with retryWriteMax, for each write,
        /// with retryDelayTime milliseconds between tries: 10 tries means at most 9 pauses of 200
        /// ms, about 1.8 s of waiting per loop.
        /// </summary>
        private readonly int retryGetCharacteristicMax = 10;
        private readonly int retryWriteMax = 10;
        private readonly int retryDelayTime = 200;
        /// <summary>
        /// Upper bound of the ScanTagAsync loop, whose counter starts at 2; with the value 2 the
        /// loop makes exactly one pass, and a failure in that pass is reported as DeviceNotFound.
        /// </summary>
        private int RetryBluetoothTimeout = 2;

        #endregion

        /// <summary>
        /// Each adapter event goes to a private handler that updates connection state and re-raises
        /// this class's own event with this instance as sender. These lambdas are never detached,
        /// so the adapter keeps a reference to this instance.
        /// </summary>
        public BluetoothNfcReader(IBluetoothLE ble, IResponseQueue response)
        {
            _bluetoothLe = ble;
            _responseQueue = response;
            _adapter = ble.Adapter;
            _adapter.DeviceDiscovered += (sender, args) =>
            {
                RaiseDeviceDiscovered(args.Device);
            };
            _adapter.DeviceDisconnected += (sender, args) =>
            {
                OnDeviceDisconnected(args.Device);
            };
            _adapter.DeviceConnected += (sender, args) =>
            {
                OnDeviceConnected(args.Device);
            };
            _adapter.DeviceConnectionLost += (sender, args) =>
            {
                OnDeviceConnectionLost(args.Device);
            };
            _adapter.ScanTimeoutElapsed += (sender, args) =>
            {
                OnScanTimeoutElapsed();
            };
            _bluetoothLe.StateChanged += _bluetoothLe_StateChanged;
        }

        /// <summary>
        /// Only On and Off are forwarded, as AdapterConnected and AdapterDisconnected; every other
        /// state is only logged.
        /// </summary>
        private void _bluetoothLe_StateChanged(object sender, BluetoothStateChangedArgs e)
        {
            Logger.TaggedTrace("BluetoothNfcReader _bluetoothLe_StateChanged","", e.NewState);
            //Workaround to get the OnAdapterConnected event
            if (e.NewState == BluetoothState.On)
            {
                AdapterConnected?.Invoke(this, null);
            }
            else if (e.NewState == BluetoothState.Off)
            {
                AdapterDisconnected?.Invoke(this, null);
            }
        }

        #region event

        public event EventHandler<IDevice> DeviceDiscovered;
        public event EventHandler<IDevice> DeviceDisconnected;
        public event EventHandler<IDevice> DeviceConnected;
        public event EventHandler<IDevice> DeviceLost;
        public event EventHandler<IDevice> DeviceScanTimeoutElapsed;
        public event EventHandler<IDevice> DeviceConnectionTimeoutElapsed;
        public event EventHandler<EventArgs> AdapterConnected;
        public event EventHandler<EventArgs> AdapterDisconnected;
        public event EventHandler<string> TagDetected;
        public event EventHandler<EventArgs> TagUndetected;

        #endregion


        #region Bluetooth Interface

        public bool IsDeviceScanning => _adapter.IsScanning;

        public IDevice ConnectedDevice { get; set; }

        private void RaiseDeviceDiscovered(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader  RaiseDeviceDiscovered ", "");
            DeviceDiscovered?.Invoke(this, device);
        }

        /// <summary>
        /// Listeners run before the state is cleared, so DeviceDisconnected handlers still see the
        /// previous ConnectedDevice and IsDeviceConnected.
        /// </summary>
        private void OnDeviceDisconnected(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader  OnDeviceDisconnected ", "");
            DeviceDisconnected?.Invoke(this, device);
            IsDeviceConnected = false;
            ConnectedDevice = null;
        }

        /// <summary>
        /// Runs on every connection, including the reconnect paths in ConnectDeviceAsync and
        /// SendCommand. Being async void, its callers continue before setup ends and none of its
        /// exceptions reach them. DeviceConnected is raised before initBTService runs, so lib and
        /// the characteristics may not yet be set when listeners react.
        /// </summary>
        private async void OnDeviceConnected(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader  OnDeviceConnected ", "");

            ConnectedDevice = device;

            try
            {
                // A failed request for a higher connection interval is only logged; setup
                // continues.
                bool res = device.UpdateConnectionInterval(ConnectionInterval.High);
            }
            catch (Exception e)
            {
                Logger.TaggedTrace("BluetoothNfcReader " + e.Message + " ", "");
            }
            IsDeviceConnected = true;
            DeviceConnected?.Invoke(this, device);
            try
            {
                await initBTService(device);
                // Requests an MTU of 256 bytes after the characteristics are found; the granted
                // size is not used here.
                await device.RequestMtuAsync(256);
                // ZHAGA and TERTIUML2 both use ZhagaLib and get the three setting writes of
                // MuteZhagaBluetoothDevice; TERTIUML2 then gets further commands encoded by lib.
                if ((RFIDReaderType == BluetoothDataTypes.RFIDReader.ZHAGA) || (RFIDReaderType == BluetoothDataTypes.RFIDReader.TERTIUML2))
                {
                    await MuteZhagaBluetoothDevice();
                }
                if (RFIDReaderType == BluetoothDataTypes.RFIDReader.TERTIUML2)
                {
                    // The two try blocks are separate, so a failed first command does not stop the
                    // next three; inside the second block a failure skips that block's remaining
                    // writes.
                    try
                    {
                        await WriteCharacteristic.WriteAsync(lib.EncodingCommand("$:0A019F0200\r"));
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        await WriteCharacteristic.WriteAsync(lib.EncodingCommand("$:1001910302050403\r"));
                        await WriteCharacteristic.WriteAsync(lib.EncodingCommand("$:1001910402010103\r"));
                        await WriteCharacteristic.WriteAsync(lib.EncodingCommand("$:1001910501010104\r"));
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in service lookup, MTU or settings is logged. ZHAGA and TERTIUML2
                // readers are then marked disconnected, while a TERTIUM reader stays marked
                // connected.
                Logger.TaggedError("BluetoothNfcReader OnDeviceConnected error", e.Message + " ", e);
                if ((RFIDReaderType == BluetoothDataTypes.RFIDReader.ZHAGA) || (RFIDReaderType == BluetoothDataTypes.RFIDReader.TERTIUML2))
                {
                    OnDeviceDisconnected(ConnectedDevice);
                }
            }
        }

        /// <summary>
        /// Writes three fixed command frames straight to WriteCharacteristic, without lib encoding,
        /// in this order. The first failure stops the rest and is swallowed. initBTService must
        /// have set WriteCharacteristic first.
        /// </summary>
        public async Task MuteZhagaBluetoothDevice()
        {
            byte[] inventorySettingCommand = new byte[] { (byte)36, (byte)58, (byte)49, (byte)50, (byte)48, (byte)49, (byte)57, (byte)49, (byte)48, (byte)48, (byte)48, (byte)51, (byte)69, (byte)56, (byte)48, (byte)53, (byte)48, (byte)65, (byte)48, (byte)48, (byte)13 };

            byte[] commandSettingCommand = new byte[] { (byte)36, (byte)58, (byte)49, (byte)50, (byte)48, (byte)49, (byte)57, (byte)49, (byte)48, (byte)49, (byte)48, (byte)65, (byte)65, (byte)65, (byte)50, (byte)48, (byte)50, (byte)48, (byte)48, (byte)48, (byte)13 };

            byte[] errorSettingCommand = new byte[] { (byte)36, (byte)58, (byte)49, (byte)50, (byte)48, (byte)49, (byte)57, (byte)49, (byte)48, (byte)50, (byte)48, (byte)66, (byte)66, (byte)56, (byte)48, (byte)53, (byte)49, (byte)48, (byte)48, (byte)48, (byte)13 };

            try
            {
                await WriteCharacteristic.WriteAsync(inventorySettingCommand);
                await WriteCharacteristic.WriteAsync(commandSettingCommand);
                await WriteCharacteristic.WriteAsync(errorSettingCommand);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Gets the reader type from the advertisement, keeps the device in _bleDevice, then
        /// creates lib and looks up the service, the write characteristic (with retries) and the
        /// read characteristic for that type. Any error is logged and rethrown to
        /// OnDeviceConnected.
        /// </summary>
        private async Task initBTService(IDevice device)
        {
            try
            {
                RFIDReaderType = GetRFIDReaderType(device);
                _bleDevice = device;
                switch (RFIDReaderType)
                {
                    // TERTIUM has its own service and characteristics; TERTIUML2 and ZHAGA share
                    // service, characteristics and ZhagaLib and differ only in the settings
                    // written after connect.
                    case BluetoothDataTypes.RFIDReader.TERTIUM:
                        lib = new TertiumLib();
                        BTservice = await device.GetServiceAsync(new Guid("175f8f23-a570-49bd-9627-815a6a27de2a"));
                        await updateWriteCharacteristic();
                        ReadCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("cacc07ff-ffff-4c48-8fae-a9ef71b75e26"));
                        break;
                    case BluetoothDataTypes.RFIDReader.TERTIUML2:
                        lib = new ZhagaLib();
                        BTservice = await device.GetServiceAsync(new Guid("3cc30001-cb91-4947-bd12-80d2f0535a30"));
                        await updateWriteCharacteristic();
                        ReadCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("3cc30003-cb91-4947-bd12-80d2f0535a30"));
                        break;
                    case BluetoothDataTypes.RFIDReader.ZHAGA:
                        lib = new ZhagaLib();
                        BTservice = await device.GetServiceAsync(new Guid("3cc30001-cb91-4947-bd12-80d2f0535a30"));
                        await updateWriteCharacteristic();
                        ReadCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("3cc30003-cb91-4947-bd12-80d2f0535a30"));
                        break;
                }
                // Removing the handler before adding it leaves one subscription when the same
                // characteristic object is set up again on reconnect, so each notification is
                // queued once. Notifications are started only when the characteristic supports
                // them.
                ReadCharacteristic.ValueUpdated -= onReadValueUpdated;
                if (ReadCharacteristic.CanUpdate)
                    await ReadCharacteristic.StartUpdatesAsync();
                ReadCharacteristic.ValueUpdated += onReadValueUpdated;
            }
            catch (Exception ex)
            {
                Logger.TaggedError("BluetoothNfcReader ", ex.Message + " ", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retries the lookup up to retryGetCharacteristicMax times, waiting retryDelayTime between
        /// tries, and rethrows the error of the tenth failure. For reader type NONE no case
        /// matches, the loop ends at once and WriteCharacteristic keeps its previous value.
        /// </summary>
        private async Task updateWriteCharacteristic()
        {
            bool done = false;
            int counter = 0;

            do
            {
                counter++;
                try
                {
                    switch (RFIDReaderType)
                    {
                        case BluetoothDataTypes.RFIDReader.TERTIUM:
                            WriteCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("1cce1ea8-bd34-4813-a00a-c76e028fadcb"));
                            break;
                        case BluetoothDataTypes.RFIDReader.TERTIUML2:
                            WriteCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("3cc30002-cb91-4947-bd12-80d2f0535a30"));
                            break;
                        case BluetoothDataTypes.RFIDReader.ZHAGA:
                            WriteCharacteristic = await BTservice.GetCharacteristicAsync(new Guid("3cc30002-cb91-4947-bd12-80d2f0535a30"));
                            break;
                    }
                    done = true;
                }
                catch (Exception e)
                {
                    var ex = e;
                    if (counter < retryGetCharacteristicMax)
                    {
                        await Task.Delay(retryDelayTime);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            while (!done);
        }

        /// <summary>
        /// Runs for each notification. A chunk that arrives after the reply is complete is not
        /// queued, but the completion test still runs on the whole raw buffer. Setting IsCompleted
        /// is what ends the polling in WaitForTheBluetoothResponse.
        /// </summary>
        void onReadValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs ev)
        {
            Logger.TaggedTrace("BluetoothNfcReader Read value received ", "");

            byte[] bytes = ev.Characteristic.Value;
            if (!_responseQueue.IsCompleted)
            {
                _responseQueue.Add(bytes);
            }
            if (lib.IsResponseCompleted(_responseQueue.GetRawBytes(), RFIDReaderType))
            {
                _responseQueue.IsCompleted = true;
                resetEvent?.Set();
            }
        }

        /// <summary>
        /// Unlike OnDeviceDisconnected, it clears state before raising DeviceLost, then disposes
        /// the configured device. StopUpdatesAsync is started without being awaited.
        /// </summary>
        private void OnDeviceConnectionLost(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader  OnDeviceConnectionLost", "");
            IsDeviceConnected = false;
            ConnectedDevice = null;
            ReadCharacteristic?.StopUpdatesAsync();
            DeviceLost?.Invoke(this, device);
            _bleDevice?.Dispose();
            _bleDevice = null;
        }

        private void OnScanTimeoutElapsed()
        {
            Logger.TaggedTrace("BluetoothNfcReader OnScanTimeoutElapsed", "");
            DeviceScanTimeoutElapsed?.Invoke(this, null);
        }

        /// <summary>
        /// Only devices that pass FilterDevices are reported through DeviceDiscovered.
        /// </summary>
        public async Task StartScanningForDevicesAsync()
        {

            Logger.TaggedTrace("BluetoothNfcReader", "StartScanningForDevicesAsync");
            await _adapter.StartScanningForDevicesAsync(scanFilterOptions: null, deviceFilter: dev => FilterDevices(dev));
        }

        public async Task StopScanningForDevicesAsync()
        {
            Logger.TaggedTrace("BluetoothNfcReader", "StopScanningForDevicesAsync");
            await _adapter.StopScanningForDevicesAsync();
        }

        /// <summary>
        /// A device passes when any one of its advertisement records matches one of the five known
        /// payloads under the expected record type: ZhagaUIDAndroid as an incomplete 128-bit list,
        /// the others as complete lists.
        /// </summary>
        private bool FilterDevices(IDevice dev)
        {
            return dev.AdvertisementRecords.Any(
                (r => (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumUID)) || (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumL2UIDAndroid)) || (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumL2UIDIOS)) || (r.Type == AdvertisementRecordType.UuidsIncomplete128Bit && r.Data.SequenceEqual(ZhagaUIDAndroid)) || (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(ZhagaUIDIOS))));
        }
        /// <summary>
        /// Checks run in order and the first match wins, so a device advertising TertiumUID is
        /// TERTIUM whatever else it sends. Example: records {complete-128 = TertiumL2UIDAndroid,
        /// complete-16 = IphoneZhaga16bit} give ZHAGA; without the 16-bit record they give
        /// TERTIUML2; the same 16 bytes as an incomplete-128 record give ZHAGA. Devices that match
        /// nothing give NONE.
        /// </summary>
        public BluetoothDataTypes.RFIDReader GetRFIDReaderType(IDevice dev)
        {
            var iHaveIphone = dev.AdvertisementRecords.Any((a => a.Type == AdvertisementRecordType.UuidsComplete16Bit && a.Data.SequenceEqual(IphoneZhaga16bit)));
            if (dev.AdvertisementRecords.Any((r => (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumUID)))))
            {
                return BluetoothDataTypes.RFIDReader.TERTIUM;
            }
            else if (dev.AdvertisementRecords.Any((r => (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumL2UIDAndroid)))))
            {
                if (iHaveIphone)
                    return BluetoothDataTypes.RFIDReader.ZHAGA;
                return BluetoothDataTypes.RFIDReader.TERTIUML2;
            }
            else if (dev.AdvertisementRecords.Any((r => (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(TertiumL2UIDIOS)))))
            {
                return BluetoothDataTypes.RFIDReader.TERTIUML2;
            }
            else if (dev.AdvertisementRecords.Any((r => (r.Type == AdvertisementRecordType.UuidsIncomplete128Bit && r.Data.SequenceEqual(ZhagaUIDAndroid)))))
            {
                return BluetoothDataTypes.RFIDReader.ZHAGA;
            }
            else if (dev.AdvertisementRecords.Any((r => (r.Type == AdvertisementRecordType.UuidsComplete128Bit && r.Data.SequenceEqual(ZhagaUIDIOS)))))
            {
                return BluetoothDataTypes.RFIDReader.ZHAGA;
            }
            return BluetoothDataTypes.RFIDReader.NONE;
        }

        /// <summary>
        /// Always stops scanning and drops the current connection first; DisconnectDeviceAsync does
        /// nothing when ConnectedDevice is null.
        /// </summary>
        public async Task ConnectDeviceAsync(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader ConnectDeviceAsync", "");
            await StopScanningForDevicesAsync();
            await DisconnectDeviceAsync(ConnectedDevice);

            try
            {
                // If the device still matches ConnectedDevice by Id, setup runs again on it
                // directly. Otherwise the adapter connects, and its DeviceConnected event, wired
                // in the constructor, runs OnDeviceConnected.
                if ((IsConnectedDevice(device)))
                {
                    OnDeviceConnected(device);
                }
                else
                {
                    await _adapter.ConnectToDeviceAsync(device);
                }
            }
            catch (TimeoutException)
            {
                Logger.TaggedTrace("BluetoothNfcReader ConnectDeviceAsync timeout", "");
                this.DeviceConnectionTimeoutElapsed?.Invoke(this, device);
            }
            catch (DeviceConnectionException)
            {
                Logger.TaggedTrace("BluetoothNfcReader ConnectDeviceAsync DeviceConnectionException", "");
                this.DeviceConnectionTimeoutElapsed?.Invoke(this, device);
            }
            catch (Exception exception)
            {
                Logger.TaggedError("BluetoothNfcReader " + exception.Message, "");
            }
        }

        /// <summary>
        /// A null device only stops scanning. Notifications are stopped before the link is dropped.
        /// If either step throws, ZHAGA and TERTIUML2 readers are still marked disconnected
        /// locally, while other types keep their state.
        /// </summary>
        public async Task DisconnectDeviceAsync(IDevice device)
        {
            Logger.TaggedTrace("BluetoothNfcReader DisconnectDeviceAsync", "");
            await this.StopScanningForDevicesAsync();
            try
            {
                if (device != null)
                {
                    await ReadCharacteristic.StopUpdatesAsync();
                    await _adapter.DisconnectDeviceAsync(device);
                }
            }
            catch (Exception exception)
            {
                Logger.TaggedError("BluetoothNfcReader " + exception.Message, "");
                if (((RFIDReaderType == BluetoothDataTypes.RFIDReader.ZHAGA) || (RFIDReaderType == BluetoothDataTypes.RFIDReader.TERTIUML2)) && device != null)
                {
                    OnDeviceDisconnected(device);
                }
            }
        }

        /// <summary>
        /// Gate read by the known-device handler: a discovery with the wanted Id starts a
        /// connection only while this is true.
        /// </summary>
        private bool searchKnownDevice = false;
        /// <summary>
        /// Last handler installed by ConnectToKnownDeviceAsync. It is kept so the next call can
        /// detach it, leaving only one such handler on the adapter.
        /// </summary>
        private EventHandler<DeviceEventArgs> knownDeviceFoundHandler;
        /// <summary>
        /// Clearing the flag first makes the handler ignore any discovery that still arrives while
        /// scanning stops.
        /// </summary>
        public async Task StopScanningForKnownDevicesAsync()
        {
            searchKnownDevice = false;
            await this.StopScanningForDevicesAsync();
        }

        /// <summary>
        /// Scans for the reader with the given Id and connects from the discovery handler when it
        /// appears; that connection is not awaited by this method.
        /// </summary>
        public async Task ConnectToKnownDeviceAsync(Guid guid)
        {
            EventHandler<DeviceEventArgs> backgroundDeviceFound = new EventHandler<DeviceEventArgs>((sender, args) =>
            {
                if ((args.Device.Id == guid) && searchKnownDevice)
                {
                    // The connect runs on the thread pool rather than inside the event callback,
                    // and the flag is cleared there before scanning stops.
                    Task.Run(async () =>
                    {
                        this.searchKnownDevice = false;
                        await this.StopScanningForDevicesAsync();
                        await _adapter.ConnectToDeviceAsync(args.Device);
                    });
                }
            });

            Logger.TaggedTrace("BluetoothNfcReader ConnectToKnownDeviceAsync ", "");
            await StopScanningForDevicesAsync();
            try
            {
                searchKnownDevice = true;
                // Swaps the previous known-device handler for the new one; removing a null handler
                // on the first call has no effect.
                _adapter.DeviceDiscovered -= knownDeviceFoundHandler;
                knownDeviceFoundHandler = backgroundDeviceFound;
                _adapter.DeviceDiscovered += backgroundDeviceFound;
                await _adapter.StartScanningForDevicesAsync(scanFilterOptions: null, deviceFilter: dev => FilterDevices(dev));
            }
            catch (Exception exception)
            {
                Logger.TaggedError("BluetoothNfcReader " + exception.Message + " ", "");
            }
        }

        #endregion

        #region Device Interface

        public string DeviceId => ConnectedDevice?.Id.ToString();

        public bool IsAvailable => _bluetoothLe.IsAvailable;

        public bool IsEnabled => _bluetoothLe.IsOn;

        public string ReaderName => ConnectedDevice?.Name;

        public int RetryCount { get; set; }

        public bool IsDeviceConnected { get; set; }




        /// <summary>
        /// Reports only whether Bluetooth LE is available; no connection is made.
        /// </summary>
        public bool Connect()
        {
            return _bluetoothLe.IsAvailable;
        }

        /// <summary>
        /// Replaces the static token source, starts ScanTagAsync on the thread pool and returns
        /// without waiting; results arrive only through TagDetected and TagUndetected. The catch
        /// blocks cover only starting the task, not errors inside the scan. A scan already running
        /// reads the static Token and so switches to the new one. When Bluetooth LE is unavailable
        /// nothing starts and no event is raised.
        /// </summary>
        public async Task DetectTag()
        {
            SourceToken = new CancellationTokenSource();
            Token = SourceToken.Token;
            Logger.TaggedTrace("BluetoothNfcReader DetectTag ", "");
            if (this.Connect())
            {
                try
                {
                    ScanTagAsyncTask = Task.Run(() => ScanTagAsync(), Token);
                }
                catch (OperationCanceledException e)
                {
                    Logger.TaggedException("DetectTag OperationCanceledException error: " + e.Message + " ", "", e);
                    ScanTagAsyncTask.Dispose();
                }
                catch (Exception e)
                {
                    Logger.TaggedException("DetectTag error: " + e.Message + " ", "", e);
                }
            }
            await Task.FromResult(false);
        }

        /// <summary>
        /// Token keeps the cancelled token, so every later check in SendCommand, Execute and the
        /// scan throws OperationCanceledException until DetectTag creates a new source.
        /// </summary>
        public void CancelReaderToken()
        {
            if (SourceToken != null)
            {
                SourceToken.Cancel();
                SourceToken.Dispose();
                SourceToken = null;
            }
        }

        public void Disconnect()
        {

        }

        /// <summary>
        /// A Bluetooth reader does not use the phone's NFC, so it never meets the iOS NFC error.
        /// </summary>
        public bool CheckIfiOSError()
        {
            return false;
        }

        #endregion

        #region INfcCommunication interface

        /// <summary>
        /// Sends one ISO command encoded by lib and returns a reply whose first byte is the status;
        /// a status with bit 0 set counts as failure and is retried. It makes at least one try and
        /// at most RetryCount: RetryCount 2 gives two tries (counter 1, then 0), RetryCount 0 gives
        /// one. When the tries run out it throws BluetoothReaderException("SendCommand fail")
        /// holding the last exception, which SendInventoryCommand inspects.
        /// </summary>
        public ByteArray SendCommand(ByteArray command)
        {
            Logger.TaggedTrace("BluetoothNfcReader" + string.Format(" BluetoothNfcReader.SendCommand Cmd={0} ", command), "");

            ByteArray resp_with_status;
            var retryCounter = RetryCount;
            Exception ExceptionReceived = null;
            do
            {
                if (Token.IsCancellationRequested)
                {
                    Token.ThrowIfCancellationRequested();
                }
                retryCounter--;
                try
                {
                    resp_with_status = SendBluetoothMessage(lib.CreateCommandFromIsoStandard(command));
                    // On a ZHAGA reader, once a tag has been seen, status 0x03 on the try that
                    // leaves the counter at 1 triggers a reconnect to _bleDevice.
                    // OnDeviceConnected is not awaited, so the next try can start before setup
                    // ends. 0x03 also has bit 0 set, so that reply still counts as failed below.
                    if ((RFIDReaderType.Equals(BluetoothDataTypes.RFIDReader.ZHAGA)) && (resp_with_status[0].Equals((byte)0x03) && retryCounter == 1 && tagId != null))
                    {
                        OnDeviceDisconnected(ConnectedDevice);
                        ConnectedDevice = _bleDevice;
                        OnDeviceConnected(ConnectedDevice);
                    }
                    if ((resp_with_status[0] & 0x01) != 0)
                    {
                        Logger.TaggedError("BluetoothNfcReader" + string.Format(" BluetoothNfcReader SendCommand failed with an error {0:X} ",
                                              resp_with_status[0]) + BitConverter.ToString(command.ToArray()), "");
                    }
                    else
                    {
                        return resp_with_status;
                    }
                }
                catch (OperationCanceledException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    Logger.TaggedException("BluetoothNfcReader SendCommand  " + e.Message + " ", "", e);
                    ExceptionReceived = e;
                    continue;
                }
            }
            while (retryCounter > 0);
            throw new BluetoothReaderException("SendCommand fail", ExceptionReceived);
        }

        #endregion

        #region Not really usefull, keep it for test purpose

        /// <summary>
        /// Calls SendInventoryCommand through Execute with no delay, repeating it until a tag is
        /// found or waitTimeForScan (20 s) passes; running out of time reports EcgNotFound. A
        /// response timeout thrown from the inventory ends the pass, and on the last pass it
        /// reports DeviceNotFound.
        /// </summary>
        private async Task ScanTagAsync()
        {
            Logger.TaggedTrace("BluetoothNfcReaderBluetoothNfcReader.ScanTag", "");

            for (int cont = 2; cont <= RetryBluetoothTimeout; ++cont)
            {
                if (Token.IsCancellationRequested)
                {
                    Token.ThrowIfCancellationRequested();
                }
                try
                {
                    var isFound = Execute(() => SendInventoryCommand(), 0, waitTimeForScan);
                    if (isFound == false)
                    {
                        TagUndetected?.Invoke(this, new NfcEventArgs(NfcEventType.EcgNotFound));
                    }
                    break;
                } catch (OperationCanceledException e)
                {
                    throw e;
                }
                catch (Exception)
                {
                    Logger.TaggedTrace("BluetoothNfcReaderBluetooth response time out, exit from searching", "");
                    if (cont == RetryBluetoothTimeout)
                    {
                        TagUndetected?.Invoke(this, new NfcEventArgs(NfcEventType.DeviceNotFound));
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Sends an inventory with RetryCount forced to 2; the finally block restores it even on
        /// exceptions. On success it sets tagId, sets the protocol extension flag and raises
        /// TagDetected. A BluetoothReaderException caused by a response timeout is rethrown so
        /// ScanTagAsync stops; any other reader failure returns false so Execute tries again.
        /// </summary>
        private bool SendInventoryCommand()
        {
            Logger.TaggedTrace("BluetoothNfcReader SendInventoryCommand", "");
            var oldRetryCount = RetryCount;
            tagId = null;
            if (Token.IsCancellationRequested)
            {
                Token.ThrowIfCancellationRequested();
            }
            try
            {
                RetryCount = 2;
                ByteArray resp = SendCommand(ISO15693_Utils.CreateInventoryCommand());
                // Skips the first two reply bytes, reverses the rest and formats them as
                // dash-separated hex; remaining bytes 01 02 03 become "03-02-01".
                tagId = BitConverter.ToString(resp.Skip(2).Reverse().ToArray()); // TagId are in reversed order
                Logger.TaggedTrace("BluetoothNfcReader Tag id: " + tagId, "");
                // The unreversed id bytes are passed on, and SetUseProtocolExtension reads their
                // bytes 5 and 6, so the reply must carry at least nine bytes.
                SetUseProtocolExtension(resp.Skip(2).ToArray());
                RetryCount = oldRetryCount;
                TagDetected?.Invoke(this, tagId);
                return true;
            } catch (OperationCanceledException e)
            {
                throw e;
            } catch (BluetoothReaderException e)
            {
                Logger.TaggedTrace("BluetoothNfcReader BluetoothNfcReader SendInventoryCommand exception: " + e.Message, "");
                // These texts must match those thrown by SendCommand and
                // WaitForTheBluetoothResponse; otherwise a timeout turns into a plain false result
                // and the scan keeps repeating.
                if ((e.Message == "SendCommand fail") && (e.InnerException?.Message == "Bluetooth response time out"))
                {
                    throw e;
                }
                return false;
            }
            finally
            {
                RetryCount = oldRetryCount;
            }
        }

        /// <summary>
        /// Takes the chip type from id byte 5 when byte 6 equals 0x05; otherwise it spends one
        /// extra command round trip and uses the last byte of the Get System Info reply. It then
        /// sets the static ISO15693_Utils.UseProtocolExtension flag, shared by everything using
        /// that class.
        /// </summary>
        private void SetUseProtocolExtension(byte[] tagId)
        {
            byte chip_type;

            if (tagId[6] == 0x05)
            {
                chip_type = tagId[5];
            }
            else
            {
                var resp = SendCommand(ISO15693_Utils.CreateGetSystemInfoCommand(false));
                chip_type = resp[resp.Count - 1];
            }

            switch (chip_type)
            {
                case 0x38:
                    // SRF76R02 SS-M24LR64-E
                    ISO15693_Utils.UseProtocolExtension = false;
                    break;
                case 0x4D:
                case 0x4E:
                    // SRF66V10S ISO15693-memory. Tested with M24LR16E-R and M24LR64E-R. In the -R
                    // chips the capacity in memory byte is set to 0
                    ISO15693_Utils.UseProtocolExtension = true;
                    // Read single block to see if this is an M24LR64E-R. In that case update the
                    // UseProtocolExtension.
                    SendCommand(ISO15693_Utils.CreateReadSingleBlockCommand(0x00));
                    break;
                case 0xB8:
                case 0xB9:
                    // M24LR04E-R
                    ISO15693_Utils.UseProtocolExtension = false;
                    break;
                default:
                    Logger.Error(String.Format("Unknown chip type {0:X2}", chip_type));
                    ISO15693_Utils.UseProtocolExtension = false;
                    break;
            }
        }


        /// <summary>
        /// Clears the queue before writing so only notifications for this command count. It blocks
        /// on the async write run on the thread pool, then blocks again until the full reply is
        /// parsed. A false write result becomes BluetoothReaderException("Bluetooth write failed").
        /// </summary>
        private ByteArray SendBluetoothMessage(byte[] command)
        {
            try
            {
                Logger.TaggedTrace("BluetoothNfcReader BluetoothNfcReader.SendBluetoothMessage mex= " + BitConverter.ToString(command.ToArray()), "");
                _responseQueue.ResetQueue();
                var ProcessMessageresult = Task.Run(() => SendMessageAsync(command)).GetAwaiter().GetResult();
                if (!ProcessMessageresult)
                {
                    throw new BluetoothReaderException("Bluetooth write failed");
                }
                return WaitForTheBluetoothResponse();
            } catch (OperationCanceledException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Polls IsCompleted every 10 ms for up to waitTimeForBluetoothResponse (5 s), then parses
        /// the queue with the parser for the reader type; NONE throws. SendInventoryCommand matches
        /// the timeout message text.
        /// </summary>
        private ByteArray WaitForTheBluetoothResponse()
        {
            if (Execute(() => IsResponseReceived(), 10, waitTimeForBluetoothResponse))
            {
                switch (RFIDReaderType)
                {
                    case BluetoothDataTypes.RFIDReader.TERTIUM:
                        return _responseQueue.GetResponseBytesTertium();
                    case BluetoothDataTypes.RFIDReader.TERTIUML2:
                        return _responseQueue.GetResponseBytesZhaga();
                    case BluetoothDataTypes.RFIDReader.ZHAGA:
                        return _responseQueue.GetResponseBytesZhaga();
                    default:
                        throw new BluetoothReaderException("Invalid connectRfidReaderTypeConnect ");
                }
            }
            else
            {
                Logger.TaggedTrace("BluetoothNfcReader Bluetooth response time out", "");
                throw new BluetoothReaderException("Bluetooth response time out");
            }
        }

        private bool IsResponseReceived()
        {
            return _responseQueue.IsCompleted;
        }

        /// <summary>
        /// Writes up to retryWriteMax (10) times, and a write that throws counts as false. After
        /// every failed try but the last it waits retryDelayTime and looks up the write
        /// characteristic again, ignoring lookup errors. It returns false only if all ten tries
        /// fail, and checks for cancellation before each try.
        /// </summary>
        private async Task<bool> SendMessageAsync(byte[] command)
        {
            bool results = false;
            int counter = 0;
            Logger.TaggedTrace("BluetoothNfcReader Write value sent", "");

            do
            {
                if (Token.IsCancellationRequested)
                {
                    Token.ThrowIfCancellationRequested();
                }
                counter++;
                try
                {
                    results = WriteCharacteristic.WriteAsync(command).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    Logger.TaggedTrace("BluetoothNfcReader SendMessageAsync WriteAsync error: " + e.Message, "");
                }
                if ((results == false) && (counter < retryWriteMax))
                {
                    await Task.Delay(retryDelayTime);
                    try
                    {
                        await updateWriteCharacteristic();
                    }
                    catch (Exception e)
                    {
                        Logger.TaggedTrace("BluetoothNfcReader updateWriteCharacteristic error: " + e.Message, "");
                    }
                }
            }
            while ((results == false) && (counter < retryWriteMax));
            return results;
        }


        #endregion

        #region private

        /// <summary>
        /// Compares by Id, so a different IDevice object for the same reader still counts as the
        /// connected one.
        /// </summary>
        private bool IsConnectedDevice(IDevice device)
        {
            return ((ConnectedDevice != null) && (ConnectedDevice.Id.Equals(device.Id)));
        }

        /// <summary>
        /// Polls operation every millisecondsDelay until it returns true or timeout passes,
        /// blocking the calling thread. operationSucceeded flips to false on success and is negated
        /// on return, so the result is true only when operation succeeded in time. A 5 s timeout
        /// with a 10 ms delay allows about 500 polls. Exceptions from operation propagate, and
        /// Token is checked only on entry.
        /// </summary>
        private bool Execute(Func<bool> operation, int millisecondsDelay, TimeSpan timeout)
        {
            if (Token.IsCancellationRequested)
            {
                Token.ThrowIfCancellationRequested();
            }
            CancellationTokenSource cts = new CancellationTokenSource(timeout);
            bool operationSucceeded = true;

            while (!cts.IsCancellationRequested)
            {
                Task.Delay(millisecondsDelay).Wait();
                if (operation())
                {
                    cts.Cancel();
                    operationSucceeded = false;
                }
            }
            cts.Dispose();
            return !operationSucceeded;
        }
        #endregion
    }
}
