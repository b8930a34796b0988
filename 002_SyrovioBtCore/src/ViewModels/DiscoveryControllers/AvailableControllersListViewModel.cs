/*
 * Keeps a screen's list of nearby BLE controllers in step with scanning, connection and
 * authentication events, and sorts it by signal strength. Scan results and known controllers go
 * through DeviceDiscovered into AddOrUpdateDevicePositionOnList. That method keeps the connected
 * row, if any, at index 0 and orders the other rows by RSSI, strongest first. Each row gets this
 * class's connect and disconnect methods as callbacks. Connection-state messages and aggregator
 * events then update the row flags, move or remove rows, and may close the view. When a scan ends
 * on timeout, rows not seen again are aged and then dropped, and the scan can be restarted after a
 * configured interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationWizard;
using Syrovio.Bt.Core.ViewModels.Items;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using LogBle = Syrovio.Bt.Core.Helpers.Logger;
using MvvmCross;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Prism.Events;

namespace Syrovio.Bt.Core.ViewModels.DiscoveryControllers
{
    [Permission(AppType.Control)]
    public class AvailableControllersListViewModel : BaseControllersListViewModel
    {
        private bool _isControllersListUpdating;
        /// <summary>
        /// RSSI differences below this value count as equal when rows are ordered, and a reading
        /// must change by more than this before a known row is re-sorted.
        /// </summary>
        private const int IgnoredDeltaSignal = 1;
        private ControllerViewModel _connectedItem;
        private ControllerViewModel _selectedController;
        private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
        private bool _isAppConnecting;
        private ICommand _switchToDemoModeCommand;

        /// <summary>
        /// Shows the raw discovered-device count in DeviceListCounter only in the admin app for a
        /// god user; IsHeaderVisible uses the same condition.
        /// </summary>
        protected bool IsExtendedDataVisible =>  Bt.Core.Syrovio.IsAdminApp && UserService.IsGod;

        public bool IsOptionsMenuVisible => false;

        /// <summary>
        /// Formats as, for example, "Scan mode: Automatic (10s), AutoReStart: Enable (30s)", built
        /// from the scan duration and restart interval settings.
        /// </summary>
        public string ScanModeAndState => $"Scan mode: {ScanMode} ({ AppSettingsHC.BleScan.BtScanTmeInS}s), AutoReStart: {AutoRestartScan}";
        public bool IsHeaderVisible => Bt.Core.Syrovio.IsAdminApp && UserService.IsGod;
        public ObservableCollectionEx<ControllerViewModel> Controllers { get; } = new ObservableCollectionEx<ControllerViewModel>();

        public bool IsControllersListUpdating
        {
            get => _isControllersListUpdating;
            set
            {
                // Skips the change notification when the value is unchanged.
                if (_isControllersListUpdating == value) return;
                _isControllersListUpdating = value;
                RaisePropertyChanged(() => IsControllersListUpdating);
            }
        }

        /// <summary>
        /// A connected item is also counted as available, so the empty state appears only when the
        /// list is empty and nothing is connected.
        /// </summary>
        public bool NoControllersAvailable => Controllers.Count == 0 && ConnectedItem == null;

        public ControllerViewModel ConnectedItem
        {
            get => _connectedItem;
            set
            {
                _connectedItem = value;
                RaisePropertyChanged(() => ConnectedItem);
            }
        }

        /// <summary>
        /// Keeps at most one row flagged as selected. The setter raises no property change for the
        /// view model itself.
        /// </summary>
        public ControllerViewModel SelectedController
        {
            get => _selectedController;
            set
            {
                // Clearing the old row's IsSelected also cancels its blinking, through the
                // ControllerViewModel setter.
                if (_selectedController != null)
                {
                    _selectedController.IsSelected = false;
                }
                _selectedController = value;
                if (_selectedController != null)
                {
                    _selectedController.IsSelected = true;
                }
            }
        }

        protected string ScanMode => AppSettingsHC.BleScan.StartScanWhenEnterOnInterface ? "Automatic" : "Manual";
        protected string AutoRestartScan => IsAutoRestartBtScanEnabled ? $"Enable ({AppSettingsHC.BleScan.BtScanIntervalInS}s)" : "Disable";

        /// <summary>
        /// Both the setting and a positive interval are required, so a zero or negative interval
        /// never schedules a restart in OnScanningForControllersEnded.
        /// </summary>
        public bool IsAutoRestartBtScanEnabled => AppSettingsHC.BleScan.PeriodicalBtScanAutomaticStart
            && AppSettingsHC.BleScan.BtScanIntervalInS > 0;
        public bool IsAppConnecting
        {
            get => _isAppConnecting;
            set
            {
                // Every row's connect button is disabled while a connection is in progress. Rows
                // created later start enabled, because the ControllerViewModel constructor sets
                // the flag to true.
                if (_isAppConnecting != value)
                {
                    _isAppConnecting = value;
                    foreach (var controller in Controllers)
                    {
                        controller.IsConnectButtonEnabled = !_isAppConnecting;
                    }
                }
            }
        }

        /// <summary>
        /// Produces the localized controllers label followed by the row count. When extended data
        /// is visible, the BtService discovered-device count is appended in brackets.
        /// </summary>
        public string DeviceListCounter => $"{AppResources.Controllers} {Controllers?.Count ?? 0}"
                                            + (IsExtendedDataVisible ? $" [{ BtService.DiscoveredDevices}]" : "");

        public AvailableControllersListViewModel(IBluetoothService bleService, IKnownControllersDataStore knownControllersDataStore,
            IFirmwareUpdateService fwUpdateService)
            : base(bleService, knownControllersDataStore, fwUpdateService)
        {
            Title = AppResources.ListOfControllers;
        }

        /// <summary>
        /// Starts a scan on each appearance, but only when the automatic-scan setting is on.
        /// Otherwise scanning waits for UpdateControllerListCommand.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            if (AppSettingsHC.BleScan.StartScanWhenEnterOnInterface)
            {
                await StartScanningAsync();
            }
        }

        public override async void Start()
        {
            base.Start();
            try
            {
                // An already connected controller is put first, so AddOrUpdateDevicePositionOnList
                // sees Controllers[0].IsConnected and sorts the other rows after it.
                if (BtService.IsConnected)
                {
                    ConnectedItem = await CreateControllerVmFromDeviceAsync(BtService.ConnectedController);
                    Controllers.Insert(0, ConnectedItem);
                    await RaisePropertyChanged(() => NoControllersAvailable);
                    RaisePropertyChanged(nameof(DeviceListCounter));
                    TryUpdateConnectedItemName();
                }

                // Known controllers go through the same path as scan results. A known controller
                // with the same Id as the connected row updates that row instead of being added
                // twice.
                foreach (var knownDevice in BtService.GetKnownControllers())
                {
                    DeviceDiscovered(knownDevice);
                }

            }
            catch (Exception e)
            {
                LogBle.Current.Exception("Start", e);
            }
        }

        protected override void OnActiveControllerConnectionStateChangedAsync(
            ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            try
            {
                // States other than Offline and Online change nothing here, apart from the name
                // refresh below.
                switch (CurrentDeviceState)
                {
                    case ControllerState.Offline:
                        if (ConnectedItem != null)
                        {
                            ConnectedItem.IsConnected = false;
                            ConnectedItem.IsBusy = false;
                            ConnectedItem.IsConnecting = false;
                        }

                        // Cleared after the row flags are reset, so the former row stays in the
                        // list as a plain, disconnected entry.
                        ConnectedItem = null;
                        IsAppConnecting = false;
                        break;
                    case ControllerState.Online:
                        // OnDeviceAuthenticated is async void and is not awaited. When the row
                        // already exists it sets ConnectedItem before its first await, so the name
                        // refresh below applies to that row. When the row must be created, the
                        // refresh can run before ConnectedItem is set.
                        OnDeviceAuthenticated(controllerConnectionStateMessage.BleController.Id);
                        break;
                }
                TryUpdateConnectedItemName();
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("OnActiveControllerConnectionStateChangedAsync", e);
            }
        }

        private void OnAuthenticationCancelled(IBleController device)
        {
            // Ignores a cancellation for a device that has no row.
            var deviceViewModel = Controllers.SingleOrDefault(d => d.Device.Id == device.Id);

            if (deviceViewModel == null)
            {
                return;
            }

            deviceViewModel.IsBusy = false;
            deviceViewModel.IsConnected = false;
            deviceViewModel.IsConnecting = false;

            IsAppConnecting = false;
        }

        private void OnCloseSelectControllerTypeView()
        {
            // Reads the controller type from the parameters stored by SelectControllerType, so
            // this callback depends on that method having run first.
            BleControllerManager.EnableDemoMode(_selectControllerTypeViewModelParameters.ControllerType);
            Close();
        }

        /// <summary>
        /// Unlike cancellation, a timeout does not reset IsConnected on the row.
        /// </summary>
        private void OnControllerAuthenticationTimeOut(IBleController bleController)
        {
            try
            {
                var deviceViewModel = Controllers.FirstOrDefault(controllerVm => controllerVm.Device.Id == bleController.Id);

                if (deviceViewModel != null)
                {
                    deviceViewModel.IsBusy = false;
                    deviceViewModel.IsConnecting = false;
                    IsAppConnecting = false;
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("OnDeviceLost", e);
            }
        }

        private async void OnDeviceAuthenticated(Guid deviceId)
        {
            try
            {
                // Reuses an existing row when one exists. Otherwise it builds the row from
                // BtService.ConnectedController and inserts it at the top.
                ConnectedItem = Controllers.SingleOrDefault(d => d.Device.Id == deviceId);
                if (ConnectedItem == null)
                {
                    ConnectedItem = await CreateControllerVmFromDeviceAsync(BtService.ConnectedController);
                    Controllers.Insert(0, ConnectedItem);
                    await RaisePropertyChanged(() => NoControllersAvailable);
                    RaisePropertyChanged(nameof(DeviceListCounter));
                }
                else
                {
                    // The connected row is moved to index 0 so that the sorting in
                    // AddOrUpdateDevicePositionOnList can treat position 0 as reserved.
                    var isConnecterFirstOnList = Controllers.First() == ConnectedItem;

                    if (Controllers.Count > 1 && !isConnecterFirstOnList)
                    {
                        Controllers.Move(Controllers.IndexOf(ConnectedItem), 0);
                    }
                }

                ConnectedItem.IsConnected = true;
                ConnectedItem.IsBusy = false;
                ConnectedItem.IsConnecting = false;
                IsAppConnecting = false;

                // In a non-admin app the list always closes after authentication. In the admin app
                // it closes only when the active controller has an admin password; otherwise it
                // stays open.
                if (!Bt.Core.Syrovio.IsAdminApp || ActiveController.HasAdminPassword)
                {
                    await Close();
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("OnDeviceAuthenticated", e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringAuthentication);
            }
        }

        protected override void OnDeviceDiscovered(ControllerDiscoveredMessage message)
        {
            base.OnDeviceDiscovered(message);
            RaisePropertyChanged(nameof(DeviceListCounter));
        }

        /// <summary>
        /// Removes the row and always clears IsAppConnecting, even when no row matched, so the
        /// connect buttons are enabled again.
        /// </summary>
        private void OnDeviceLost(IDevice device)
        {
            try
            {
                var deviceViewModel = Controllers.FirstOrDefault(controllerVm => controllerVm.Device.Id == device.Id);

                if (deviceViewModel != null)
                {
                    Controllers.Remove(deviceViewModel);
                }

                IsAppConnecting = false;
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("OnDeviceLost", e);
            }
        }

        private void OnControllerConnectionError(DeviceAttempts deviceAttempts)
        {
            // Retries with one attempt fewer. For example, a report of 3 reconnects with 2, and a
            // report of 1 treats the device as lost and removes its row. The retry task is not
            // awaited.
            if (deviceAttempts.AttemptsNumber > 1)
            {
                BtService.ConnectControllerAsync(deviceAttempts.Device, deviceAttempts.AttemptsNumber - 1);
            }
            else
            {
                OnDeviceLost(deviceAttempts.Device);
            }
        }

        private void OnControllerConnectionPh2Error(IDevice device)
        {
            OnDeviceLost(device);
        }

        protected override async void OnScanningForControllersEnded(
            ScanningForControllersEndedMessage message)
        {
            base.OnScanningForControllersEnded(message);

            try
            {
                // Aging takes two passes. A row seen in one timed-out scan is marked old; if it is
                // still old and disconnected at the next timeout, it is removed. Rediscovery or a
                // connection attempt clears IsOld. Rows that are blinking or busy are not marked.
                if (message.IsTriggeredByTimeout)
                {
                    // Rows are collected first and removed afterwards, because changing
                    // Controllers while enumerating it would throw.
                    var devicesToRemove = new List<ControllerViewModel>();

                    foreach (var deviceVm in Controllers)
                    {
                        if (deviceVm.IsOld && !deviceVm.IsConnected)
                        {
                            devicesToRemove.Add(deviceVm);
                        }
                        else if (!deviceVm.IsBlinking && !deviceVm.IsBusy)
                        {
                            deviceVm.IsOld = true;
                        }
                    }

                    foreach (var deviceVm in devicesToRemove)
                    {
                        Controllers.Remove(deviceVm);
                    }

                    await RaisePropertyChanged(() => NoControllersAvailable);

                    if (ShouldScan)
                    {
                        ConnectedItem?.UpdateSignalAsync();
                    }
                }

                if (!ShouldScan)
                {
                    return;
                }

                if (IsAutoRestartBtScanEnabled)
                {
                    // ShouldScan is checked again after the wait, so a scan is not restarted if
                    // scanning was turned off during the delay.
                    await Task.Delay(AppSettingsHC.BleScan.BtScanIntervalInS.TimeInMs());
                    if (ShouldScan)
                    {
                        await StartScanningAsync();
                    }
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("OnScanningForControllersEnded", e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringScanningEnded);
            }
        }

        public ICommand SwitchToDemoModeCommand => _switchToDemoModeCommand ?? (_switchToDemoModeCommand = new MvxAsyncCommand(SelectControllerType));
        public ICommand ShowOptionsCommand { get; private set; }
        public ICommand UpdateControllerListCommand { get; private set; }

        private async Task ConnectDeviceAsync(ControllerViewModel deviceViewModel)
        {
            try
            {
                // Only one controller is connected at a time, so the current one is disconnected
                // before the new attempt.
                if (ConnectedItem != null)
                {
                    await DisconnectDeviceAsync(ConnectedItem);
                }

                deviceViewModel.IsConnecting = true;
                IsAppConnecting = true;

                await BleControllerManager.ConnectActiveControllerAsync(deviceViewModel.Device);
                // Clearing IsOld keeps the next timed-out scan from removing a row that was just
                // connected.
                deviceViewModel.IsOld = false;
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("ConnectDeviceAsync", e);
                // A failed row is removed unless it became connected, and the error dialog is then
                // shown.
                if (Controllers.Contains(deviceViewModel) && !deviceViewModel.IsConnected)
                {
                    Controllers.Remove(deviceViewModel);
                }

                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringConnection);
            }
        }

        /// <summary>
        /// The row receives this view model's connect and disconnect methods as callbacks, which
        /// its toggle command invokes. The custom name is loaded before the row is returned.
        /// </summary>
        protected async Task<ControllerViewModel> CreateControllerVmFromDeviceAsync(IDevice device)
        {
            var controllerVm = new ControllerViewModel(device, BtService, KnownControllersDataStore, UserService,
                ConnectDeviceAsync, DisconnectDeviceAsync);
            await controllerVm.UpdateCustomNameAsync();
            return controllerVm;
        }

        private async Task DisconnectDeviceAsync(ControllerViewModel deviceViewModel)
        {
            try
            {
                // Only the active controller can be disconnected here. Any other row throws into
                // this method's own catch, which logs the error and shows the disconnection error
                // dialog.
                if (ActiveController != null && deviceViewModel.Device.Id == ActiveController.Id)
                {
                    await BleControllerManager.DisconnectControllerAsync(BleControllerManager.ActiveController);
                }
                else
                {
                    throw new Exception("Wrong call of DisconnectDeviceAsync in AvailableControllersListViewModel");
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("DisconnectDeviceAsync", e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringDisconnection);
            }
        }


        private async Task StartScanningAsync()
        {
            try
            {
                // A scan is not started when one is already running. ShouldScan is still set, so
                // the end-of-scan handler keeps the auto-restart going.
                if (!BtService.IsScanning)
                {
                    await BtService.StartScanningForControllersAsync(Plugin.BLE.Abstractions.Contracts.ScanMode.LowPower, 10000);
                }

                ShouldScan = true;
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("StartScanningAsync", e);
            }
        }

        protected override void InitializeVariables()
        {
            base.InitializeVariables();
            ShouldScan = true;
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            // The updating flag is true only while StartScanningAsync is being awaited.
            UpdateControllerListCommand = new Command(async () =>
            {
                IsControllersListUpdating = true;
                await StartScanningAsync();
                IsControllersListUpdating = false;
            });
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // Each handler locates its row by device Id. A handler that finds no row either does
            // nothing or, for a lost device, only clears IsAppConnecting.
            EventAggregator.Subscribe<ControllerAuthenticationTimeOutEvent, IBleController>(
                OnControllerAuthenticationTimeOut);

            EventAggregator.Subscribe<ControllerAuthenticationCancelledEvent, IBleController>(
                OnAuthenticationCancelled);

            EventAggregator.Subscribe<ControllerLostEvent, IDevice>(OnDeviceLost);
            EventAggregator.Subscribe<ErrorDuringConnectionEvent, IDevice>(OnControllerConnectionPh2Error);
            EventAggregator.Subscribe<ControllerConnectionErrorEvent, DeviceAttempts>(OnControllerConnectionError);
        }

        /// <summary>
        /// Finds the position on the list, place device VM and move it that place
        /// </summary>
        private void AddOrUpdateDevicePositionOnList(ControllerViewModel deviceViewModel)
        {
            // Worked example: the list is [-50 connected, -70, -80] and a new row at -60 arrives.
            // availablePosition is 1 and the search starts at 3. -60 beats -80 and then -70 by at
            // least 1, so it stops at 1. The next row, -70, is not stronger, so the row is
            // inserted at 1, giving [-50, -60, -70, -80].
            try
            {
                var devicePosition = Controllers.IndexOf(deviceViewModel);

                var availablePosition = 0;
                if (Controllers.Count > 0 && Controllers[0].IsConnected)
                {
                    availablePosition = 1;
                }

                int finalDevicePosition;
                // An existing row starts from its current index; a new row starts past the end.
                if (devicePosition >= 0)
                {
                    finalDevicePosition = devicePosition;
                }
                else
                {
                    finalDevicePosition = Controllers.Count;
                }

                // Moves left while this row is stronger than the row before it by at least
                // IgnoredDeltaSignal, but never into the reserved connected slot.
                for (; finalDevicePosition > availablePosition; finalDevicePosition--)
                {
                    if (deviceViewModel.ReceivedSignalStrengthIndication - Controllers[finalDevicePosition - 1].ReceivedSignalStrengthIndication >= IgnoredDeltaSignal)
                    {
                        continue;
                    }

                    break;
                }

                // Then moves right while the next row is stronger than this one by at least
                // IgnoredDeltaSignal.
                for(; finalDevicePosition + 1 < Controllers.Count; finalDevicePosition++)
                {
                    if (Controllers[finalDevicePosition + 1].ReceivedSignalStrengthIndication - deviceViewModel.ReceivedSignalStrengthIndication < IgnoredDeltaSignal)
                    {
                        break;
                    }
                }

                if (devicePosition > -1)
                {
                    if (devicePosition != finalDevicePosition)
                    {
                        Controllers.Move(devicePosition, finalDevicePosition);
                    }
                }
                else
                {
                    Controllers.Insert(finalDevicePosition, deviceViewModel);
                }

                // The empty-state binding only changes when the list goes from zero rows to one,
                // so it is raised only at a count of 1.
                if (Controllers.Count == 1)
                {
                    RaisePropertyChanged(() => NoControllersAvailable);
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("AddOrUpdateDevicePositionOnList", e);
                // Rethrows after logging, so DeviceDiscovered's catch shows the error dialog.
                throw;
            }
        }

        protected override async void DeviceDiscovered(IDevice device)
        {
            try
            {
                // Matching by Id keeps one row per device. A second row with the same Id would
                // make SingleOrDefault throw.
                var deviceViewModel = Controllers.SingleOrDefault(d => d.Device.Id == device.Id);

                if (deviceViewModel == null)
                {
                    var newDeviceViewModel = await CreateControllerVmFromDeviceAsync(device);
                    // Checked again after the await: another discovery of the same device may have
                    // added a row while the name was loading, and this one is then dropped.
                    if (Controllers.Any(d => d.Device.Id == device.Id))
                    {
                        return;
                    }
                    AddOrUpdateDevicePositionOnList(newDeviceViewModel);
                    await RaisePropertyChanged(() => NoControllersAvailable);
                }
                else
                {
                    // The difference between the stored reading and the new one. A change of
                    // exactly 1 is ignored; for example, -60 to -62 gives 2 and re-sorts the row.
                    var lastRssi = Math.Abs(deviceViewModel.Device.Rssi - device.Rssi);

                    deviceViewModel.Device = device;
                    deviceViewModel.IsOld = false;

                    if (lastRssi > IgnoredDeltaSignal)
                    {
                        AddOrUpdateDevicePositionOnList(deviceViewModel);
                    }
                }

                RaisePropertyChanged(nameof(DeviceListCounter));
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("DeviceDiscovered", e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringScanningEnded);
            }
        }

        protected override void ControllerAdvDataUpdate(ControllerAdvDataUpdateMessage message)
        {
            // Updates for devices without a row are ignored.
            var controller = Controllers.FirstOrDefault(x => x.Device.Id == message.Device.Id);
            controller?.SetExtendedParameter(message);
        }

        private async Task SelectControllerType()
        {
            // The parameters are kept in a field because OnCloseSelectControllerTypeView reads
            // ControllerType from them once the modal closes.
            _selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true)
            {
                OnClose = OnCloseSelectControllerTypeView
            };
            this.ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
        }

        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                // Prefers the controller's user name, falls back to its Name, and leaves the row
                // unchanged when both are empty.
                var currName = string.IsNullOrEmpty(ActiveController.UserName) ? ActiveController.Name : ActiveController.UserName;
                if (!string.IsNullOrEmpty(currName))
                {
                    ConnectedItem.Name = currName;
                }
            }
        }
    }
}
