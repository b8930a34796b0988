/*
 * Drives a page that scans for Bluetooth LE readers, lists the ones found, connects to the one the
 * user picks and shows whether a reader is connected. The constructor subscribes to six events of
 * the injected IBluetoothReader, and those handlers do nearly all the state changes on the bound
 * properties and the Devices list. Selecting a device only starts a connection; the outcome comes
 * back later through DeviceConnected or DeviceConnectionTimeoutElapsed. Cleanup unsubscribes every
 * handler and silences the connect and disconnect popups. Resumed re-subscribes, rebuilds the UI
 * from the reader's current connection and then turns popups back on.
 */
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls.ListCell;
using Syrovio.T4TField.Maui.Helpers;
using Syrovio.T4TField.Maui.Models;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TFieldBackend;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using LocalizationResourceManager.Maui;
using Plugin.BLE.Abstractions.Contracts;


namespace Syrovio.T4TField.Maui.Pages.SearchingBTDevice
{
    public partial class SearchingBTDeviceViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Entries are matched by Device.Id; they are added on discovery and removed when that
        /// device connects, disconnects, is lost or times out while connecting.
        /// </summary>
        public ObservableCollection<BTLEDeviceViewModel> Devices { get; private set; } = new ObservableCollection<BTLEDeviceViewModel>();
        private IBluetoothReader _bluetoothNfcReader;
        private IUserDialogs _userDialogs;
        
        public LocalizedString LbAvailableDeviceList  { get; } = new LocalizedString(() => AppResources.F_SearchBLDeviceAvailableList ?? "");
        public LocalizedString LbScanBtnLabel { get; } = new LocalizedString(() => AppResources.F_Scan ?? "");

        /// <summary>
        /// Gates the connected and disconnected alerts: true after construction and Resumed, false
        /// after Cleanup; DeviceLost alerts regardless of it.
        /// </summary>
        private bool blePopupShown;
        private BTLEDeviceViewModel _selectedDevice;
        private bool tertiumIsConnected;
        private string tertiumBTStatusLabel;
        private string tertiumBTStatusIcon;
        private bool isDeviceListEmpty;
        private bool isScanButtonEnabled;
        private DataTemplate _btListItemTemplate;
        /// <summary>
        /// Guard for OnDisconnectTertiumDevice so a second call while a disconnect is still awaited
        /// returns without doing anything.
        /// </summary>
        private bool isAvailable = true;

        public SearchingBTDeviceViewModel( IBluetoothReader bluetoothNfcReader, IUserDialogs userDialogs,
            IPreferences settings, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager ) : base( settings, infoUtils, resourceManager )
        {
            Devices = new ObservableCollection<BTLEDeviceViewModel>();
            BTListItemTemplate = new DataTemplate( typeof(BTDeviceCell) );

            _userDialogs = userDialogs;
            _bluetoothNfcReader = bluetoothNfcReader;

            // Each handler subscribed here is removed in Cleanup and re-added by RestoreBleEvent.
            _bluetoothNfcReader.DeviceDiscovered += DeviceDiscovered;
            _bluetoothNfcReader.DeviceConnected += DeviceConnected;
            _bluetoothNfcReader.DeviceDisconnected += DeviceDisconnected;
            _bluetoothNfcReader.DeviceLost += DeviceLost;
            _bluetoothNfcReader.DeviceScanTimeoutElapsed += DeviceScanTimeoutElapsed;
            _bluetoothNfcReader.DeviceConnectionTimeoutElapsed += DeviceConnectionTimeoutElapsed;

            // Initial state is an empty list, and connect and disconnect alerts are enabled.
            IsDeviceListEmpty = true;
            TertiumBTStatusIcon = "tertium_conn.png";
            blePopupShown = true;

            Title = new LocalizedString( () => AppResources.F_Navigation_SeachBTDevice ?? "" );
        }

        /// <summary>
        /// The stop call is not awaited, so Start returns before any scan for known devices has
        /// actually stopped.
        /// </summary>
        public override void Start()
        {
            base.Start();
            _bluetoothNfcReader.StopScanningForKnownDevicesAsync();
        }

        /// <summary>
        /// A connection attempt that timed out drops that device from the list and clears the
        /// selection and busy indicator, so the user can pick again.
        /// </summary>
        private void DeviceConnectionTimeoutElapsed(object sender, IDevice e)
        {
            _userDialogs.Alert(AppResources.F_BTConnectionTimeOut);
            RemoveBTDeviceFromList(e);
            _selectedDevice = null;
            WorkingProgress = false;
        }

        /// <summary>
        /// A null assignment is ignored. When Bluetooth is off, the list is cleared and scan mode
        /// reset, but _selectedDevice keeps its previous value.
        /// </summary>
        public BTLEDeviceViewModel SelectedDevice 
        { 
            get => _selectedDevice; 
            set
            {
                if (value != null){
                    if(_bluetoothNfcReader.IsEnabled){
                        _selectedDevice = value;
                        WorkingProgress = true;
                        // Not awaited; success or timeout is reported through the reader's events.
                        _bluetoothNfcReader.ConnectDeviceAsync(_selectedDevice.Device);
                    }else{
                        _userDialogs.Alert(AppResources.AndroidBluetoothDisabled);
                        SetScanStatusInUserInterface(false);
                        Devices.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Scan mode is entered before the permission checks, so the scan button stays disabled
        /// while prompts are open. Scan mode is ended by the first DeviceDiscovered, by
        /// DeviceScanTimeoutElapsed, or by either failure branch below.
        /// </summary>
        [RelayCommand]
        async public Task OnScanDevice()
        {
            Devices.Clear();
            SetScanStatusInUserInterface(true);

            if (_bluetoothNfcReader.IsEnabled)
            {
                var grantBluetoothPermission = (await IoCProvider.Resolve<IPlatformHelpers>().CheckAndRequestBluetoothPermissions()).Equals(PermissionStatus.Granted);
                var grantlocationPermission = (await PermissionUtils.Instance.CheckPermissionStatus<Permissions.LocationWhenInUse>()).Equals(PermissionStatus.Granted);

                // Both results are already awaited, so the non-short-circuit & gives the same
                // result as &&; the scan starts only when both are Granted.
                if (grantlocationPermission & grantBluetoothPermission)
                {
                    await _bluetoothNfcReader.StartScanningForDevicesAsync();
                }else{
                    SetScanStatusInUserInterface(false);
                    await _userDialogs.AlertAsync(AppResources.F_LocationPermissionNeeded);
                }
            }else{
                SetScanStatusInUserInterface(false);
                await _userDialogs.AlertAsync(AppResources.AndroidBluetoothDisabled);
            }
        }

        /// <summary>
        /// Progress and button are kept opposite: passing true gives WorkingProgress true and
        /// IsScanButtonEnabled false.
        /// </summary>
        private void SetScanStatusInUserInterface(bool isScannigMode)
        {
            WorkingProgress = isScannigMode;
            IsScanButtonEnabled = !isScannigMode;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it; the isAvailable flag is its only
        /// protection against overlapping calls.
        /// </summary>
        [RelayCommand]
        async public void OnDisconnectTertiumDevice()
        {
            if (isAvailable)
            {
                isAvailable = false;
                if (_bluetoothNfcReader.IsDeviceConnected){
                    IDevice device = _bluetoothNfcReader.ConnectedDevice;
                    // DeviceLost is detached for the duration of a requested disconnect so that it
                    // does not raise the lost-reader alert, then attached again.
                    _bluetoothNfcReader.DeviceLost -= DeviceLost;
                    await _bluetoothNfcReader.DisconnectDeviceAsync(device);
                    _bluetoothNfcReader.DeviceLost += DeviceLost;
                }
                isAvailable = true;
            }
        }

        private async void DeviceConnected( object sender, IDevice device )
        {
            SetScanStatusInUserInterface( false );
            // Passes the connected device's Id, as a string, to uq.Set under the key
            // LastConnectedBTDevice.
            uq.Set( "LastConnectedBTDevice", device.Id.ToString() );
            SetConnectedDeviceUI( true, device );
            if ( blePopupShown )
            {
                // On iOS the alert is shown one second after the connection event rather than
                // immediately.
                if ( DeviceInfo.Platform == DevicePlatform.iOS )
                {
                    await Task.Delay( 1000 );
                }

                ShowBluetoothDeviceMessageToUser( AppResources.F_BluetoothReaderConnected );
            }
        }

        /// <summary>
        /// The first discovered device ends scan mode in the UI, even though the reader may still
        /// be scanning. A device already listed with the same Id has its Device replaced instead of
        /// getting a second entry. That keeps Ids unique, which SingleOrDefault relies on, since it
        /// throws on duplicates.
        /// </summary>
        private void DeviceDiscovered( object sender, IDevice device )
        {
            SetScanStatusInUserInterface( false );
            BTLEDeviceViewModel existingDevice = Devices.SingleOrDefault( d => d.Device.Id == device.Id );
            IsDeviceListEmpty = false;
            if ( existingDevice == null )
            {
                AddOrUpdateDevicePositionOnList( new BTLEDeviceViewModel( device ) );
            }
            else
            {
                existingDevice.Device = device;
            }
        }

        private void DeviceScanTimeoutElapsed(object sender, IDevice e)
        {
            SetScanStatusInUserInterface(false);
        }

        /// <summary>
        /// The alert depends on blePopupShown, unlike DeviceLost below.
        /// </summary>
        private void DeviceDisconnected( object sender, IDevice device )
        {
            if ( blePopupShown )
            {
                ShowBluetoothDeviceMessageToUser( AppResources.F_BluetoothReaderDisconnected );
            }
            SetConnectedDeviceUI( false, device );

        }

        private void DeviceLost( object sender, IDevice device )
        {
            ShowBluetoothDeviceMessageToUser(AppResources.F_BluetoothReaderDisconnected);
            SetConnectedDeviceUI( false, device );
        }

        /// <summary>
        /// Example: DeviceConnected on the only listed device removes it. The list becomes empty,
        /// so SetConnectedDeviceUI(false, null) runs, which calls back here with null, and that
        /// call stops at the null check. TertiumIsConnected is briefly false, then the outer
        /// SetConnectedDeviceUI sets it true. Any exception is swallowed.
        /// </summary>
        private void RemoveBTDeviceFromList( IDevice device )
        {
            try
            {
                if ( device != null )
                {
                    var existingDevice = Devices.SingleOrDefault( d => d.Device.Id == device.Id );
                    if ( existingDevice != null )
                    {
                        Devices.Remove( existingDevice );
                        if ( Devices.Count == 0 )
                        {
                            IsDeviceListEmpty = true;
                            SetConnectedDeviceUI( false, null );
                        }
                    }
                }


                // Raised even when device is null or not found.
                OnPropertyChanged( nameof( Devices ) );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// New devices are appended at the end; existing entries are never reordered.
        /// </summary>
        private void AddOrUpdateDevicePositionOnList( BTLEDeviceViewModel device )
        {
            Devices.Add( device );
        }

        private void ShowBluetoothDeviceMessageToUser(string message)
        {
            AlertConfig a = new AlertConfig();
            a.Message = message;
            _userDialogs.Alert(a);
        }

        /// <summary>
        /// If a reader is connected, its state is shown; otherwise a new scan starts without being
        /// awaited.
        /// </summary>
        private void RestoreTertiumDeviceStatus()
        {
            if ( _bluetoothNfcReader.IsDeviceConnected )
            {
                IDevice device = _bluetoothNfcReader.ConnectedDevice;
                SetConnectedDeviceUI( true, device );
                SetScanStatusInUserInterface( false );
            }
            else
            {
                SetConnectedDeviceUI( false, null );
                OnScanDevice();
            }
        }

        /// <summary>
        /// The device is removed from the list in both states. The label changes only on a connect
        /// with a non-null device, so after a disconnect it still shows the last connected name.
        /// </summary>
        private void SetConnectedDeviceUI(bool tertiumDeviceIsConnected, IDevice device)
        {
            RemoveBTDeviceFromList(device);
            TertiumIsConnected = tertiumDeviceIsConnected;
            if (TertiumIsConnected && device != null)
            {
                TertiumBTStatusLabel = device.Name;
            }
        }

        /// <summary>
        /// Popups are disabled here, so disconnect events raised while the page is inactive show no
        /// alert.
        /// </summary>
        public override Task Cleanup()
        {
            _bluetoothNfcReader.DeviceDiscovered -= DeviceDiscovered;
            _bluetoothNfcReader.DeviceConnected -= DeviceConnected;
            _bluetoothNfcReader.DeviceDisconnected -= DeviceDisconnected;
            _bluetoothNfcReader.DeviceLost -= DeviceLost;
            _bluetoothNfcReader.DeviceScanTimeoutElapsed -= DeviceScanTimeoutElapsed;
            _bluetoothNfcReader.DeviceConnectionTimeoutElapsed -= DeviceConnectionTimeoutElapsed;

            blePopupShown = false;
            return base.Cleanup();
        }

        /// <summary>
        /// Handlers are re-attached before the status restore, so events from the scan it may start
        /// are handled. Popups are enabled only once the restore has run.
        /// </summary>
        public override void Resumed()
        {
            RestoreBleEvent();
            base.Resumed();
            RestoreTertiumDeviceStatus();
            blePopupShown = true;
        }

        /// <summary>
        /// This setter and the setters below swallow any exception thrown by OnPropertyChanged.
        /// </summary>
        public bool TertiumIsConnected
        {
            get => tertiumIsConnected;
            set
            {
                tertiumIsConnected = value;
                try
                {
                    OnPropertyChanged(nameof(TertiumIsConnected));
                }
                catch (Exception)
                {
                }
            }
        }

        public string TertiumBTStatusLabel
        {
            get => tertiumBTStatusLabel;
            set 
            { 
                tertiumBTStatusLabel = value;
                try
                {
                    OnPropertyChanged(nameof(TertiumBTStatusLabel));
                }
                catch (Exception)
                {
                }
            }
        }

        public string TertiumBTStatusIcon
        {
            get => tertiumBTStatusIcon;
            set 
            { 
                tertiumBTStatusIcon = value;
                try
                {
                    OnPropertyChanged(nameof(TertiumBTStatusIcon));
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsDeviceListEmpty
        {
            get => isDeviceListEmpty;
            set 
            { 
                isDeviceListEmpty = value;
                try
                {
                    OnPropertyChanged(nameof(IsDeviceListEmpty));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The getter also requires the reader to be enabled, but a change in the reader's state
        /// alone raises no notification; the UI sees it only when this setter runs.
        /// </summary>
        public bool IsScanButtonEnabled
        {
            get
            {
                return isScanButtonEnabled && _bluetoothNfcReader.IsEnabled;
            }
            set
            {
                isScanButtonEnabled = value;
                try
                {
                    OnPropertyChanged(nameof(IsScanButtonEnabled));
                }
                catch (Exception)
                {
                }
            }
        }

        public DataTemplate BTListItemTemplate
        {
            get
            { 
                return _btListItemTemplate;
            }
                    
            set
            {
                _btListItemTemplate = value;
                try
                {
                    OnPropertyChanged(nameof(BTListItemTemplate));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Removing each handler before adding it leaves it subscribed exactly once, whether or not
        /// Cleanup ran first, given standard event accessors where removing a handler that is not
        /// subscribed does nothing.
        /// </summary>
        public void RestoreBleEvent()
        {
            _bluetoothNfcReader.DeviceDiscovered -= DeviceDiscovered;
            _bluetoothNfcReader.DeviceDiscovered += DeviceDiscovered;

            _bluetoothNfcReader.DeviceConnected -= DeviceConnected;
            _bluetoothNfcReader.DeviceConnected += DeviceConnected;

            _bluetoothNfcReader.DeviceDisconnected -= DeviceDisconnected;
            _bluetoothNfcReader.DeviceDisconnected += DeviceDisconnected;

            _bluetoothNfcReader.DeviceLost -= DeviceLost;
            _bluetoothNfcReader.DeviceLost += DeviceLost;

            _bluetoothNfcReader.DeviceScanTimeoutElapsed -= DeviceScanTimeoutElapsed;
            _bluetoothNfcReader.DeviceScanTimeoutElapsed += DeviceScanTimeoutElapsed;

            _bluetoothNfcReader.DeviceConnectionTimeoutElapsed -= DeviceConnectionTimeoutElapsed;
            _bluetoothNfcReader.DeviceConnectionTimeoutElapsed += DeviceConnectionTimeoutElapsed;
        }
    }
}
