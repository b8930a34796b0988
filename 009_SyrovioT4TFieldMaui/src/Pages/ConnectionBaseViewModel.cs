/*
 * Tracks the state of the phone's NFC adapter, the Bluetooth adapter and an attached Bluetooth NFC
 * device for derived pages, turning each state into an icon name and a localized status string for
 * binding. Reader services are resolved lazily from IoCProvider by the Check methods. Once a
 * reader is found, SetAdapterEvents subscribes handlers that push later connect and disconnect
 * events into the same state setters. The stored "NFCSelectedInterface" preference decides whether
 * Bluetooth device events are wired and which notification banner is visible. Resumed re-runs the
 * checks, and Close detaches the handlers through Cleanup.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Enum;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend.BluetoothService;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.NfcService;
using NfcDataTypes = Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.NfcService.Contracts;
using Plugin.BLE.Abstractions.Contracts;
using LocalizationResourceManager.Maui;

namespace Syrovio.T4TField.Maui.Pages
{
    public partial class ConnectionBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Cached reader services, filled by the first successful resolve in CheckNfcReader and
        /// CheckBluetooth; while one stays null, its Check method tries to resolve it again on each
        /// call.
        /// </summary>
        protected IExtNfcReader NfcReader;
        protected IBluetoothReader BluetoothReader;
        /// <summary>
        /// Backing fields for the state properties below; those setters also derive the icon and
        /// status properties, so assign through the properties.
        /// </summary>
        private CurrentAdapterState currentNfcState;
        private CurrentAdapterState currentBluetoothState;
        private BTDeviceState currentBTDeviceState;

        [ObservableProperty]
        public string nfcImageSource;
        [ObservableProperty]
        public LocalizedString nfcStatus;

        [ObservableProperty]
        public string bluetoothImageSource;

        [ObservableProperty]
        public LocalizedString bluetoothStatus;

        [ObservableProperty]
        public string bTDeviceImageSource;

        [ObservableProperty]
        public LocalizedString bTDeviceDeviceStatus;

        /// <summary>
        /// Preference store holding the selected NFC interface, read by GetCurrentNFCInterfaceType.
        /// </summary>
        protected readonly IPreferences uq;
        private BluetoothNfcReader blReader;
        protected readonly IInfoUtils _infoUtils;
        protected readonly ILocalizationResourceManager _resourceManager;

        private CurrentDeviceState currentDeviceState;
        private bool workingProgress;

        [ObservableProperty]
        public bool isNFcBtNotificationVisible;
        [ObservableProperty]
        public bool isNFcMobileNotificationVisible;

        /// <summary>
        /// Every state defaults to offline or disabled before any reader is resolved, so the bound
        /// icons start in their unavailable form. The Check calls then overwrite these states with
        /// what the readers report, and PrepareNFCNotificationArea runs last because it reads
        /// NfcReader, which CheckNfcReader resolves.
        /// </summary>
        public ConnectionBaseViewModel(IPreferences settings, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager)
        {
            CurrentDeviceState = CurrentDeviceState.Offline;
            CurrentNfcState = CurrentAdapterState.Disabled;
            CurrentBluetoothState = CurrentAdapterState.Disabled;

            uq = settings;
            _infoUtils = infoUtils;
            _resourceManager = resourceManager;

            CheckNfcReader();
            CheckBluetooth();
            CheckBTDevice();

            PrepareNFCNotificationArea();
        }

        /// <summary>
        /// This setter and the WorkingProgress setter both store the value and call UpdateStatus,
        /// which raises change notifications for all properties, not only this one.
        /// </summary>
        public CurrentDeviceState CurrentDeviceState
        {
            get { return currentDeviceState; }
            set
            {
                currentDeviceState = value;
                UpdateStatus();
            }
        }

        public bool WorkingProgress
        {
            get { return workingProgress; }
            set
            {
                workingProgress = value;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Assigning the state also picks the icon name and status text: Enabled gives "nfc_icon"
        /// with the F_NfcEnable resource, and any other value gives the unavailable pair. The
        /// lambdas read _resourceManager when the string is evaluated, not when it is built.
        /// </summary>
        public CurrentAdapterState CurrentNfcState
        {
            get { return currentNfcState; }
            set
            {
                currentNfcState = value;

                NfcImageSource = currentNfcState == CurrentAdapterState.Enabled ? "nfc_icon" : "nfc_icon_un";

                NfcStatus = currentNfcState == CurrentAdapterState.Enabled ? new LocalizedString(()
                    => _resourceManager["F_NfcEnable"]) : new LocalizedString(()
                    => _resourceManager["F_NfcDisabled"]);

                base.OnPropertyChanged(nameof(CurrentNfcState));
            }
        }

        /// <summary>
        /// Connected shows the connected icon and the name from BluetoothReader.ConnectedDevice,
        /// read each time the string is evaluated; any other value shows the F_Disconnected text.
        /// </summary>
        public BTDeviceState CurrentBTDeviceState
        {
            get { return currentBTDeviceState; }
            set
            {
                currentBTDeviceState = value;

                BTDeviceImageSource = currentBTDeviceState == BTDeviceState.Connected ? "tertium_conn" : "tertium_unconnected.png";

                BTDeviceDeviceStatus = currentBTDeviceState == BTDeviceState.Connected ? new LocalizedString(()
                    => BluetoothReader.ConnectedDevice.Name) : new LocalizedString(()
                    => _resourceManager["F_Disconnected"]);

                base.OnPropertyChanged(nameof(CurrentBTDeviceState));
            }
        }

        /// <summary>
        /// Follows the same pattern as CurrentNfcState, using the Bluetooth icons and resources.
        /// </summary>
        public CurrentAdapterState CurrentBluetoothState
        {
            get { return currentBluetoothState; }
            set
            {
                currentBluetoothState = value;
                BluetoothImageSource = currentBluetoothState == CurrentAdapterState.Enabled ? "bt_icon" : "bt_icon_un";

                BluetoothStatus = currentBluetoothState == CurrentAdapterState.Enabled ? new LocalizedString(()
                    => _resourceManager["F_BluetoothEnabled"]) : new LocalizedString(()
                    => _resourceManager["F_BluetoothDisabled"]);

                base.OnPropertyChanged(nameof(CurrentBluetoothState));
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Loaded()
        {
            base.Loaded();
        }

        public override void Resumed()
        {
            base.Resumed();
            RefreshNotificationArea();
        }

        /// <summary>
        /// Re-reads the selected interface and each reader's state. A reader that failed to resolve
        /// earlier is resolved and wired here if resolution now succeeds.
        /// </summary>
        public void RefreshNotificationArea()
        {
            PrepareNFCNotificationArea();
            CheckNfcReader();
            CheckBluetooth();
            CheckBTDevice();

            UpdateStatus();
        }

        public override void Close()
        {
            base.Close();
            Cleanup();
        }

        public void UpdateStatus()
        {
            OnAllPropertiesChanged();
            base.Resumed();
        }

        public override Task Cleanup()
        {
            UnsetAdapterEvents();
            return base.Cleanup();
        }

        /// <summary>
        /// Detaches every handler that SetAdapterEvents may have attached; each reader is
        /// null-checked because either may never have been resolved.
        /// </summary>
        private void UnsetAdapterEvents()
        {
            if (NfcReader != null)
            {
                NfcReader.AdapterConnected -= OnAdapterConnected;
                NfcReader.AdapterDisconnected -= OnAdapterDisconnected;
            }

            if (BluetoothReader != null)
            {
                BluetoothReader.DeviceDisconnected -= DeviceDisconnected;
                BluetoothReader.DeviceLost -= DeviceDisconnected;
                BluetoothReader.DeviceConnected -= DeviceConnected;
            }
        }

        /// <summary>
        /// Only events raised by a concrete NfcReader are handled, and its ReaderType selects which
        /// adapter state becomes Disabled; other reader types are ignored. OnAdapterConnected does
        /// the same with Enabled.
        /// </summary>
        private void OnAdapterDisconnected(object sender, EventArgs e)
        {
            if (sender is NfcReader reader) {
                switch(reader.ReaderType)
                {
                    case NfcDataTypes.NfcReaderType.Mobile:
                        CurrentNfcState = CurrentAdapterState.Disabled;
                        break;
                    case NfcDataTypes.NfcReaderType.Bluetooth:
                        CurrentBluetoothState = CurrentAdapterState.Disabled;
                        break;
                }
            };
        }

        private void OnAdapterConnected(object sender, EventArgs e)
        {
            if (sender is NfcReader reader) {
                switch(reader.ReaderType)
                {
                    case NfcDataTypes.NfcReaderType.Mobile:
                        CurrentNfcState = CurrentAdapterState.Enabled;
                        break;
                    case NfcDataTypes.NfcReaderType.Bluetooth:
                        CurrentBluetoothState = CurrentAdapterState.Enabled;
                        break;
                }
            };
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls from CheckNfcReader and
        /// CheckBluetooth leave one subscription per event. Nothing is wired while NfcReader is
        /// null.
        /// </summary>
        protected void SetAdapterEvents()
        {
            if (NfcReader != null)
            {
                NfcReader.AdapterConnected -= OnAdapterConnected;
                NfcReader.AdapterConnected += OnAdapterConnected;
                NfcReader.AdapterDisconnected -= OnAdapterDisconnected;
                NfcReader.AdapterDisconnected += OnAdapterDisconnected;
                
                // Bluetooth device events are wired only when the stored interface is Bluetooth
                // and BluetoothReader is resolved. In the constructor CheckNfcReader runs before
                // CheckBluetooth, so this branch takes effect on the call made from
                // CheckBluetooth.
                if(GetCurrentNFCInterfaceType().Equals(NfcDataTypes.NfcReaderType.Bluetooth))
                {
                    if(BluetoothReader != null)
                    {
                        BluetoothReader.DeviceDisconnected -= DeviceDisconnected;
                        BluetoothReader.DeviceDisconnected += DeviceDisconnected;

                        // A lost device is handled the same way as a regular disconnect.
                        BluetoothReader.DeviceLost -= DeviceDisconnected;
                        BluetoothReader.DeviceLost += DeviceDisconnected;

                        BluetoothReader.DeviceConnected -= DeviceConnected;
                        BluetoothReader.DeviceConnected += DeviceConnected;
                    }
               }
            }
        }

        /// <summary>
        /// Device events count only when raised by a BluetoothNfcReader. The IDevice argument is
        /// not used, because the status text reads the device from BluetoothReader.
        /// </summary>
        private void DeviceConnected(object sender, IDevice e)
        {
            if(sender is BluetoothNfcReader)
            {
                CurrentBTDeviceState = BTDeviceState.Connected;
            }
        }

        private void DeviceDisconnected(object sender, IDevice e)
        {
            if(sender is BluetoothNfcReader)
            {
                CurrentBTDeviceState = BTDeviceState.Disconnected;
            } 
        }

        /// <summary>
        /// The first successful resolve wires events and reads the enabled state; later calls only
        /// re-read the state. If resolving fails, CurrentNfcState keeps its previous value.
        /// </summary>
        private void CheckNfcReader()
        {
            if (NfcReader == null)
            {
                if (IoCProvider.TryResolve(out NfcReader))
                {
                    SetAdapterEvents();
                    IsNfcEnabled();
                }
            }
            else
            {
                IsNfcEnabled();
            }
        }

        /// <summary>
        /// Returns the stored interface choice, using the default from _infoUtils when none is
        /// stored. The stored int is cast back to the enum, so a number outside the enum yields an
        /// unnamed value.
        /// </summary>
        public NfcDataTypes.NfcReaderType GetCurrentNFCInterfaceType()
        {
            uq.Get("NFCSelectedInterface", (int)NfcDataTypes.NfcReaderType.Mobile);
            return (NfcDataTypes.NfcReaderType)uq.Get("NFCSelectedInterface", (int)_infoUtils.GetDefaultNfcReaderType());
        }

        /// <summary>
        /// Exactly one banner is visible. The mobile NFC banner shows only when NfcReader is
        /// available and the stored interface is Mobile; for example, Mobile stored but IsAvailable
        /// false shows the Bluetooth banner.
        /// </summary>
        public void PrepareNFCNotificationArea()
        {
            if(NfcReader.IsAvailable)
            {
                if (GetCurrentNFCInterfaceType().Equals(NfcDataTypes.NfcReaderType.Mobile))
                {
                    IsNFcBtNotificationVisible = false;
                    IsNFcMobileNotificationVisible = true;
                }
                else
                {
                    IsNFcBtNotificationVisible = true;
                    IsNFcMobileNotificationVisible = false;
                }
            }else
            {
                IsNFcBtNotificationVisible = true;
                IsNFcMobileNotificationVisible = false;
            }
        }

        /// <summary>
        /// Unlike CheckNfcReader, the first successful resolve only wires events and does not read
        /// IsEnabled. CurrentBluetoothState therefore keeps its earlier value until the next call,
        /// such as from RefreshNotificationArea.
        /// </summary>
        private void CheckBluetooth()
        {
            if (BluetoothReader == null)
            {
                if (IoCProvider.TryResolve(out BluetoothReader))
                {
                    SetAdapterEvents();
                }
            }
            else
            {
                IsBluetoothEnabled();
            }
        }

        /// <summary>
        /// With no BluetoothReader the device state is left unchanged, but the notification is
        /// still raised.
        /// </summary>
        private void CheckBTDevice()
        {
            if(BluetoothReader != null)
            {
                if(BluetoothReader.IsDeviceConnected)
                {
                    CurrentBTDeviceState = BTDeviceState.Connected;
                }
                else
                {
                    CurrentBTDeviceState = BTDeviceState.Disconnected;
                }
            }

            base.OnPropertyChanged(nameof(CurrentBTDeviceState));
        }

        /// <summary>
        /// A missing reader counts as disabled.
        /// </summary>
        private void IsNfcEnabled()
        {
            if (NfcReader != null && NfcReader.IsEnabled)
            {
                CurrentNfcState = CurrentAdapterState.Enabled;
            }
            else
            {
                CurrentNfcState = CurrentAdapterState.Disabled;
            }

            base.OnPropertyChanged(nameof(CurrentNfcState));
        }

        private void IsBluetoothEnabled()
        {
            if (BluetoothReader != null && BluetoothReader.IsEnabled)
            {
                CurrentBluetoothState = CurrentAdapterState.Enabled;
            }
            else
            {
                CurrentBluetoothState = CurrentAdapterState.Disabled;
            }
            
            base.OnPropertyChanged(nameof(CurrentBluetoothState));
        }

        /// <summary>
        /// Resolves the active communication service on each call instead of using the cached
        /// readers. With a Bluetooth reader, ready means the Bluetooth adapter is enabled and a
        /// device is connected; for any other reader type only the adapter's IsEnabled counts.
        /// </summary>
        protected bool CheckIfAdapterIsReady()
        {
            var adapter = IoCProvider.Resolve<INfcCommunication>();

            if (adapter.ReaderType == NfcDataTypes.NfcReaderType.Bluetooth)
            {
                var bluetoothAdapter = IoCProvider.Resolve<IBluetoothReader>();
                return bluetoothAdapter.IsEnabled && bluetoothAdapter.IsDeviceConnected;
            }

            return adapter.IsEnabled;
        }

        /// <summary>
        /// Follows the same branches as CheckIfAdapterIsReady to pick a message: Bluetooth off,
        /// then Bluetooth on with no device connected, otherwise the NFC-disabled text. It does not
        /// test readiness, so it returns a message even when the adapter is ready.
        /// </summary>
        protected string GetAdapterDisabledMessage()
        {
            var adapter = IoCProvider.Resolve<INfcCommunication>();

            if (adapter.ReaderType == NfcDataTypes.NfcReaderType.Bluetooth)
            {
                var bluetoothAdapter = IoCProvider.Resolve<IBluetoothReader>();
                if (!bluetoothAdapter.IsEnabled)
                {
                    return AppResources.AndroidBluetoothDisabled;
                }
                return AppResources.F_BluetoothDeviceNotConnected;
            }

            return AppResources.F_NfcDisabledUserMessage;
        }

        protected string GetQrCodeErrorMessage()
        {
            return AppResources.ErrorBarCodeNotCorrect;
        }
        protected string GetConnectionErrorMessage()
        {
            return AppResources.F_ConnectionError;
        }
        protected string GetDirectoryErrorMessage()
        {
            return AppResources.F_OsrtupNotFound;
        }
    }
}
