/*
 * Lists Bluetooth LE readers found by IBluetoothReader, connects to the one the user picks and
 * mirrors the connection state in bindable properties. The reader's events drive the list: a
 * discovery adds or updates an entry by device Id, while connection, loss or timeouts remove the
 * entry and update TertiumIsConnected and TertiumBTStatusLabel through SetConnectedDeviceUI.
 * Handlers are attached in the constructor, detached in Cleanup and attached again in Resumed
 * through RestoreBleEvent. blePopupShown is true after construction and after each resume until
 * Cleanup, and it gates the connected and disconnected alerts; a lost device alerts regardless.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.Commands;
using Syrovio.T4TField.Resources;
using Xamarin.Forms;

using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.BluetoothService.DebugLog;
using Syrovio.T4TField.Controls.ListCellView;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.T4TField.Helpers;
using Syrovio.T4TField.Utils;
using Permissions = Plugin.Permissions.Abstractions.Permission;
using Plugin.BLE.Abstractions.Contracts;
using Device = Xamarin.Forms.Device;

namespace Syrovio.T4TField.ViewModels
{
    class SearchingBTDeviceViewModel : ConnectionBaseViewModel
    {
        private IBluetoothReader _bluetoothNfcReader;
        /// <summary>
        /// Guard that stops a second disconnect from starting while one is still being awaited.
        /// </summary>
        private bool isAvailable = true;

        private ObservableCollection<BTLEDeviceViewModel> _devices;
        private IUserDialogs _userDialogs;
        /// <summary>
        /// True after construction and after Resumed, false after Cleanup; only the connected and
        /// disconnected alerts read it.
        /// </summary>
        private bool blePopupShown;

        public SearchingBTDeviceViewModel(IBluetoothReader bluetoothNfcReader, IUserDialogs userDialogs)
        {
            Devices = new ObservableCollection<BTLEDeviceViewModel>();
            BTListItemTemplate = new DataTemplate(typeof(BTDeviceCell));
            ScanDeviceCommand = new MvxCommand(OnScanDeviceButtonCommand);
            DisconnectTertiumDeviceCommand = new MvxCommand(OnDisconnectTertiumDeviceCommand);

            _bluetoothNfcReader = bluetoothNfcReader;
            _bluetoothNfcReader.DeviceDiscovered += DeviceDiscovered;
            _bluetoothNfcReader.DeviceConnected += DeviceConnected;
            _bluetoothNfcReader.DeviceDisconnected += DeviceDisconnected;
            _bluetoothNfcReader.DeviceLost += DeviceLost;
            _bluetoothNfcReader.DeviceScanTimeoutElapsed += DeviceScanTimeoutElapsed;
            _bluetoothNfcReader.DeviceConnectionTimeoutElapsed += DeviceConnectionTimeoutElapsed;

            IsDeviceListEmpty = true;
            _userDialogs = userDialogs;
            Title = AppResources.F_Navigation_SeachBTDevice;
            TertiumBTStatusIcon = "tertiumConn.png";
            blePopupShown = true;
        }

        public override void Start()
        {
            base.Start();
            // Not awaited, so Start returns while the scan for known devices is still being
            // stopped.
            _bluetoothNfcReader.StopScanningForKnownDevicesAsync();
        }

        /// <summary>
        /// On a connection timeout the device is dropped from the list and the selection is
        /// cleared, so picking the device again after it reappears starts a new attempt.
        /// </summary>
        private void DeviceConnectionTimeoutElapsed(object sender, IDevice e)
        {
            _userDialogs.Alert(AppResources.F_BTConnectionTimeOut);
            RemoveBTDeviceFromList(e);
            _selectedDevice = null;
            WorkingProgress = false;
        }

        public ObservableCollection<BTLEDeviceViewModel> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                RaisePropertyChanged(() => Devices);
            }
        }

        private BTLEDeviceViewModel _selectedDevice;
        public BTLEDeviceViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // Setting null is ignored, so a deselection in the list does not clear
                // _selectedDevice.
                if (value != null)
                {
                    if (_bluetoothNfcReader.IsEnabled)
                    {
                        _selectedDevice = value;
                        WorkingProgress = true;

                        // The connect call is not awaited. The outcome arrives through
                        // DeviceConnected or DeviceConnectionTimeoutElapsed, and each of them ends
                        // WorkingProgress.
                        _bluetoothNfcReader.ConnectDeviceAsync(_selectedDevice.Device);
                    }
                    else
                    {
                        // The assignment expression evaluates to the message string, so Alert
                        // receives only that string and the new AlertConfig is discarded.
                        _userDialogs.Alert(new AlertConfig().Message = AppResources.AndroidBluetoothDisabled);
                        SetScanStatusInUserInterface(false);
                        Devices.Clear();
                    }
                }
            }
        }

        public MvxCommand ScanDeviceCommand { get; private set; }

        private async void OnScanDeviceButtonCommand()
        {
            // Old results are cleared and the scanning state is shown before the checks, so even a
            // refused permission ends with an empty list and the UI reset at the end.
            Devices.Clear();

            SetScanStatusInUserInterface(true);

            if (_bluetoothNfcReader.IsEnabled)
            {
                // The scan needs both the Bluetooth permission from the platform helper and the
                // location permission; either refusal shows the location permission message.
                var btPermission =
                await DependencyService.Get<IPlatformHelpers>().CheckAndRequestBluetoothPermissions();

                bool grantBluetoothPermission = (btPermission.Equals(Xamarin.Essentials.PermissionStatus.Granted) ? true : false);

                bool isPermissionGranted = await PermissionUtils.Instance.CheckPermissionStatus(Permissions.Location);

                if (isPermissionGranted && grantBluetoothPermission)
                    await _bluetoothNfcReader.StartScanningForDevicesAsync();
                else
                    await _userDialogs.AlertAsync(AppResources.F_LocationPermissionNeeded);
            }
            else
            {
                await _userDialogs.AlertAsync(new AlertConfig().Message = AppResources.AndroidBluetoothDisabled);
            }
            // Runs once the awaited scan returns or the alert is dismissed, which enables the scan
            // button again.
            SetScanStatusInUserInterface(false);
        }

        /// <summary>
        /// WorkingProgress and IsScanButtonEnabled are kept opposite: true shows progress and
        /// disables the button.
        /// </summary>
        private void SetScanStatusInUserInterface(bool isScannigMode)
        {
            WorkingProgress = isScannigMode;
            IsScanButtonEnabled = !isScannigMode;
        }

        public MvxCommand DisconnectTertiumDeviceCommand { get; private set; }

        private async void OnDisconnectTertiumDeviceCommand()
        {
            if (isAvailable)
            {
                isAvailable = false;
                if (_bluetoothNfcReader.IsDeviceConnected)
                {
                    var connectedDevice = _bluetoothNfcReader.ConnectedDevice;
                    // DeviceLost is detached for the length of the disconnect so that a disconnect
                    // the user asked for does not raise the lost alert; it is attached again right
                    // after.
                    _bluetoothNfcReader.DeviceLost -= DeviceLost;
                    await _bluetoothNfcReader.DisconnectDeviceAsync(connectedDevice);
                    _bluetoothNfcReader.DeviceLost += DeviceLost;
                    RemoveBTDeviceFromList(connectedDevice);
                }
                isAvailable = true;
            }
        }

        private void DeviceConnected(object sender, IDevice device)
        {
            SetScanStatusInUserInterface(false);
            // The Id of the connected reader is saved in settings under "LastConnectedBTDevice".
            settings.AddOrUpdateValue("LastConnectedBTDevice", device.Id);

            if (blePopupShown)
            {
                ShowBluetoothDeviceMessageToUser(AppResources.F_BluetoothReaderConnected);
            }

            SetConnectedDeviceUI(true, device);
        }

        private void DeviceDiscovered(object sender, IDevice device)
        {
            // Entries stay unique by Device.Id because a new one is added only when none matches,
            // which keeps SingleOrDefault from finding two. For example, discovering the same Id
            // twice replaces Device on the first entry and leaves the count at one.
            var deviceViewModel = Devices.SingleOrDefault(d => d.Device.Id == device.Id);

            IsDeviceListEmpty = false;
            if (deviceViewModel == null)
                AddOrUpdateDevicePositionOnList(new BTLEDeviceViewModel(device));
            else
                deviceViewModel.Device = device;
            
        }

        private void DeviceScanTimeoutElapsed(object sender, IDevice e)
        {
            SetScanStatusInUserInterface(false);
        }

        private void DeviceDisconnected(object sender, IDevice device)
        {
            if (blePopupShown)
            {
                ShowBluetoothDeviceMessageToUser(AppResources.F_BluetoothReaderDisconnected);
            }

            SetConnectedDeviceUI(false, device);
        }

        /// <summary>
        /// Unlike DeviceDisconnected, the alert here is not gated by blePopupShown.
        /// </summary>
        private void DeviceLost(object sender, IDevice device)
        {
            ShowBluetoothDeviceMessageToUser(AppResources.F_BluetoothReaderDisconnected);

            SetConnectedDeviceUI(false, device);
        }

        private void RemoveBTDeviceFromList(IDevice device)
        {
            try
            {
                // A null device skips the removal, but the change to Devices is still raised.
                if (device != null)
                {
                    var deviceViewModel = Devices.SingleOrDefault(d => d.Device.Id == device.Id);
                    Devices.Remove(deviceViewModel);
                    // Emptying the list also resets the connected state.
                    // SetConnectedDeviceUI(false, null) calls back into this method with null,
                    // which ends the recursion.
                    if (Devices.Count == 0)
                    {
                        IsDeviceListEmpty = true;
                        SetConnectedDeviceUI(false, null);
                    }
                }

                RaisePropertyChanged(() => Devices);
            }
            catch (Exception)
            {
            }
        }

        private void AddOrUpdateDevicePositionOnList(BTLEDeviceViewModel deviceViewModel)
        {
                Devices.Add(deviceViewModel);
        }

        private void ShowBluetoothDeviceMessageToUser(string message)
        {
            var configMessage = new AlertConfig();
            configMessage.Message = message;
            _userDialogs.Alert(configMessage);
        }

        /// <summary>
        /// On resume, a connected reader is shown as connected; otherwise a new scan starts without
        /// being awaited.
        /// </summary>
        private void RestoreTertiumDeviceStatus()
        {
            if (_bluetoothNfcReader.IsDeviceConnected)
            {
                var tertiumDevice = _bluetoothNfcReader.ConnectedDevice;
                SetConnectedDeviceUI(true, tertiumDevice);
                SetScanStatusInUserInterface(false);
            }
            else
            {
                SetConnectedDeviceUI(false, null);
                OnScanDeviceButtonCommand();
            }
        }

        /// <summary>
        /// Removes the device from the candidate list first, then sets the flag. For example,
        /// connecting the only listed reader empties the list, and the nested call sets
        /// TertiumIsConnected to false; the assignment after it sets the flag back to true, so this
        /// order keeps the final state correct. After a disconnect the label keeps the previous
        /// name.
        /// </summary>
        private void SetConnectedDeviceUI(bool tertiumDeviceIsConnected, IDevice device)
        {
            RemoveBTDeviceFromList(device);
            TertiumIsConnected = tertiumDeviceIsConnected;

            if ((TertiumIsConnected == true) && (device != null))
            {
                TertiumBTStatusLabel = device.Name;
            }
        }

        public override Task Cleanup()
        {
            // Detaches every reader handler so the reader's events no longer reach this instance,
            // and turns off the connected and disconnected alerts.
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
        /// Handlers are attached again before the base resume and the status restore, so events
        /// from the scan that RestoreTertiumDeviceStatus may start are handled; alerts are switched
        /// on last.
        /// </summary>
        public override void Resumed()
        {
            RestoreBleEvent();
            base.Resumed();
            RestoreTertiumDeviceStatus();
            blePopupShown = true;
        }

        private bool tertiumIsConnected;
        public bool TertiumIsConnected
        {
            get { return tertiumIsConnected; }
            set
            {
                tertiumIsConnected = value;

                // Exceptions from the change notification are discarded; the properties below
                // follow the same pattern.
                try
                {
                    RaisePropertyChanged(() => TertiumIsConnected);
                }
                catch (Exception)
                { }
            }
        }

        private string tertiumBTStatusLabel;
        public string TertiumBTStatusLabel
        {
            get { return tertiumBTStatusLabel; }
            set
            {
                tertiumBTStatusLabel = value;

                try
                {
                    RaisePropertyChanged(() => TertiumBTStatusLabel);
                }
                catch (Exception)
                { }
            }
        }

        private string tertiumBTStatusIcon;
        public string TertiumBTStatusIcon
        {
            get { return tertiumBTStatusIcon; }
            set
            {
                tertiumBTStatusIcon = value;

                try
                {
                    RaisePropertyChanged(() => TertiumBTStatusIcon);
                }
                catch (Exception)
                { }
            }
        }

        private bool isDeviceListEmpty;
        public bool IsDeviceListEmpty
        {
            get { return isDeviceListEmpty; }
            set
            {
                isDeviceListEmpty = value;

                try
                {
                    RaisePropertyChanged(() => IsDeviceListEmpty);
                }
                catch (Exception)
                { }
            }
        }

        private bool isScanButtonEnabled;
        public bool IsScanButtonEnabled
        {
            get
            {
                // The result also requires the reader to be enabled, but a change is announced
                // only when the setter runs.
                return isScanButtonEnabled && _bluetoothNfcReader.IsEnabled;
            }
            set
            {
                isScanButtonEnabled = value;

                try
                {
                    RaisePropertyChanged(() => IsScanButtonEnabled);
                }
                catch (Exception)
                { }
            }
        }

        private DataTemplate _btListItemTemplate;

        /// <summary>
        /// BTDeviceCell is used as the cell template for each entry in Devices.
        /// </summary>
        public DataTemplate BTListItemTemplate
        {
            get { return _btListItemTemplate; }
            set
            {
                _btListItemTemplate = value;

                try
                {
                    RaisePropertyChanged(() => BTListItemTemplate);
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this while a handler is already
        /// attached does not add a second subscription for it.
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
