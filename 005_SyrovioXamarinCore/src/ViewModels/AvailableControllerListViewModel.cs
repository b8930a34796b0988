/*
 * Lists nearby BLE controllers, keeps the list ordered by signal strength, and lets the user
 * connect to or disconnect from one of them. Start subscribes to event-aggregator events and seeds
 * the list with the connected controller at index 0 plus the known controllers. Resumed and
 * Suspended start and stop scanning. Each timeout-ended scan ages the entries and drops those seen
 * as old twice, then waits ScanningPeriod before rescanning while ShouldScan holds. Each item
 * calls back into ConnectDeviceAsync or DisconnectDeviceAsync, and the shared IsAppConnecting flag
 * disables every connect button while a connection is pending.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.Bluetooth;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class AvailableControllerListViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Threshold for signal differences. DeviceDiscovered reorders only when the change is
        /// greater than 1, so a move from -70 to -69 keeps the position.
        /// AddOrUpdateDevicePositionOnList stops moving an item once the gap to its neighbour falls
        /// below 1.
        /// </summary>
        private const int IgnoredDeltaSignal = 1;
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;

        private ControllerViewModel _connectedItem;
        /// <summary>
        /// When a controller is connected it is kept at index 0. The ordering code skips that slot
        /// while the first item reports IsConnected.
        /// </summary>
        public ObservableCollection<ControllerViewModel> Controllers { get; } = new ObservableCollectionEx<ControllerViewModel>();
        private ControllerViewModel _selectedController;
        private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
        private ICommand _switchToDemoModeCommand;
        private bool _isAppConnecting;

        public AvailableControllerListViewModel(IBluetoothService bleService, IKnownControllersDataStore knownControllersDataStore)
        {
            _bluetoothService = bleService;
            _knownControllersDataStore = knownControllersDataStore;
            // Milliseconds passed to Task.Delay between the end of one scan and the start of the
            // next.
            ScanningPeriod = 5000;
            ShouldScan = true;
        }

        public override string Title => AppResources.ListOfControllers;

        public int ScanningPeriod { get; set; }

        /// <summary>
        /// Computed on read and not raised on its own, so callers raise it by hand after the list
        /// changes.
        /// </summary>
        public bool NoControllersAvailable => Controllers.Count == 0 && ConnectedItem == null;

        public ControllerViewModel ConnectedItem
        {
            get
            {
                return _connectedItem;
            }
            set
            {
                _connectedItem = value;
                RaisePropertyChanged(nameof(ConnectedItem));
            }
        }

        public ControllerViewModel SelectedController
        {
            get { return _selectedController; }
            // Keeps IsSelected true on at most one item by clearing it on the previous selection
            // before marking the new one. Assigning null only clears the old item.
            set
            {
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

        public bool IsScanning => _bluetoothService.IsScanning;

        public bool ShouldScan { get; private set; }

        public ICommand SwitchToDemoModeCommand => _switchToDemoModeCommand ?? (_switchToDemoModeCommand = new Command(SelectControllerType));

        private void SelectControllerType()
        {
            // Kept in a field because OnCloseSelectControllerTypeView reads ControllerType from
            // this same object after the modal has closed.
            _selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true)
            {
                OnClose = OnCloseSelectControllerTypeView
            };

            ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
        }

        private void OnCloseSelectControllerTypeView()
        {
            // Demo mode uses whatever controller type the modal stored in the shared parameter
            // object, and then this list closes.
            BleControllerManager.EnableDemoMode(_selectControllerTypeViewModelParameters.ControllerType);
            Close();
        }

        public override async void Start()
        {
            base.Start();

            // Subscriptions are made before the list is seeded, so events raised during seeding
            // are handled. Both connection-error events are routed to the same handler, which
            // removes the device from the list.
            EventAggregator.Subscribe<Events.ControllerAuthenticationTimeOutEvent, IBleController>(OnControllerAuthenticationTimeOut);
            EventAggregator.Subscribe<Events.ControllerAuthenticationCancelledEvent, IBleController>(OnAuthenticationCancelled);
            EventAggregator.Subscribe<Events.ControllerDiscoveredEvent, ControllerDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<Events.ScanningForControllersStartedEvent>(OnScanningForControllersStarted);
            EventAggregator.Subscribe<Events.ScanningForControllersEndedEvent, ScanningForControllersEndedMessage>(OnScanningForControllersEnded);
            EventAggregator.Subscribe<Events.ControllerLostEvent, IDevice>(OnDeviceLost);
            EventAggregator.Subscribe<Events.ErrorDuringConnectionEvent, IDevice>(OnErrorDuringConnection);
            EventAggregator.Subscribe<Events.ErrorConnectingToControllerEvent, IDevice>(OnErrorDuringConnection);

            try
            {
                if (_bluetoothService.IsConnected)
                {
                    // The connected controller goes first so that later ordering by signal
                    // strength leaves it at the top.
                    ConnectedItem = await CreateDeviceViewModelAsync(_bluetoothService.ConnectedController);

                    Controllers.Insert(0, ConnectedItem);

                    TryUpdateConnectedItemName();
                }

                // Known controllers take the same path as live discoveries. DeviceDiscovered is
                // async void, so these calls are not awaited and handle their own failures.
                foreach (var device in _bluetoothService.GetKnownControllers())
                {
                    DeviceDiscovered(device);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        private async void OnControllerAuthenticationTimeOut(IBleController bleController)
        {
            try
            {
                // The flags are reset only when the controller is in the list; otherwise
                // IsAppConnecting keeps its current value.
                var deviceViewModel = Controllers.FirstOrDefault(controllerVm => controllerVm.Controller.Id == bleController.Id);

                if (deviceViewModel != null)
                {
                    deviceViewModel.IsBusy = false;
                    deviceViewModel.IsConnecting = false;
                    IsAppConnecting = false;
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnDeviceLost), exc);
            }
        }

        private async void OnErrorDuringConnection(IDevice device)
        {
            // Both connection-error events are treated as a lost device: the item is removed and
            // connect buttons are enabled again.
            OnDeviceLost(device);
        }

        private async void OnDeviceLost(IDevice device)
        {
            try
            {
                var deviceViewModel = Controllers.FirstOrDefault(controllerVm => controllerVm.Controller.Id == device.Id);

                if (deviceViewModel != null)
                {
                    Controllers.Remove(deviceViewModel);
                }

                // Cleared even when no item matched, so a failed connection never leaves the
                // buttons disabled.
                IsAppConnecting = false;
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnDeviceLost), exc);
            }
        }

        private async Task<ControllerViewModel> CreateDeviceViewModelAsync(IDevice device)
        {
            // Each item gets this class's connect and disconnect methods as callbacks, so its
            // button actions come back here.
            var deviceViewModel = new ControllerViewModel(device, _bluetoothService, ConnectDeviceAsync, DisconnectDeviceAsync);

            // Only the user app replaces the display name with the UserName stored for this device
            // Id. A missing record leaves the item unchanged.
            if (Syrovio.IsUserApp)
            {
                var controller = await _knownControllersDataStore.LoadControllerByIdNumberAsync(device.Id);
                if (controller != null)
                {
                    deviceViewModel.UserName = controller.UserName;
                }
            }

            return deviceViewModel;
        }

        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                // Prefers the stored UserName and falls back to the device Name; for example, an
                // empty UserName with Name "X" gives "X". If both are empty, the item keeps its
                // current name.
                var name = string.IsNullOrEmpty(ActiveController.UserName) ? ActiveController.Name : ActiveController.UserName;
                if (!string.IsNullOrEmpty(name))
                {
                    ConnectedItem.Name = name;
                }
            }
        }

        private async void OnAuthenticationCancelled(IBleController device)
        {
            // Looks the controller up by Id and ignores controllers that are not in the list.
            var controllerVm = Controllers.SingleOrDefault(d => d.Controller.Id == device.Id);
            if (controllerVm == null)
            {
                return;
            }

            controllerVm.IsBusy = false;
            controllerVm.IsConnected = false;
            controllerVm.IsConnecting = false;
            IsAppConnecting = false;
        }

        private async Task DisconnectDeviceAsync(ControllerViewModel deviceViewModel)
        {
            try
            {
                // Only the active controller can be disconnected. Any other item throws into the
                // local catch, which logs it and shows the disconnection error dialog.
                if (ActiveController != null && deviceViewModel.Controller.Id == ActiveController.Id)
                {
                    await BleControllerManager.DisconnectControllerAsync(BleControllerManager.ActiveController);
                }
                else
                {
                    throw new Exception($"Wrong call of {nameof(DisconnectDeviceAsync)} in AvailableControllersViewModel");
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(DisconnectDeviceAsync), exc);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringDisconnection, 2000);
            }
        }

        private async Task ConnectDeviceAsync(ControllerViewModel deviceViewModel)
        {
            try
            {
                // Only one controller is active at a time, so the current one is disconnected
                // before the new connection starts.
                if (ConnectedItem != null)
                {
                    await DisconnectDeviceAsync(ConnectedItem);
                }

                // Both flags are set before the connect call, so every connect button is disabled
                // while the call is awaited.
                deviceViewModel.IsConnecting = true;
                IsAppConnecting = true;

                await BleControllerManager.ConnectActiveControllerAsync(deviceViewModel.Controller);

                // Clearing IsOld stops the next timeout-triggered scan end from removing this
                // item.
                deviceViewModel.IsOld = false;
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(ConnectDeviceAsync), exc);

                // A failed item is removed from the list unless it already reports being
                // connected.
                if (Controllers.Contains(deviceViewModel) && !deviceViewModel.IsConnected)
                {
                    Controllers.Remove(deviceViewModel);
                }

                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringConnection, 2000);
            }
        }


        public bool IsAppConnecting
        {
            get { return _isAppConnecting; }
            set
            {
                // Acts only on a real change. It then pushes the negated value to
                // IsConnectButtonEnabled on every item currently in the list.
                if (_isAppConnecting != value)
                {
                    _isAppConnecting = value;
                    foreach (var controllerVm in Controllers)
                    {
                        controllerVm.IsConnectButtonEnabled = !_isAppConnecting;
                    }
                }
            }
        }

        public override async void Resumed()
        {
            base.Resumed();

            await StartScanningAsync();
        }

        private async Task StartScanningAsync()
        {
            try
            {
                // A scan already in progress is not restarted. ShouldScan is still set so the
                // rescan loop in OnScanningForControllersEnded continues.
                if (!_bluetoothService.IsScanning)
                {
                    await _bluetoothService.StartScanningForControllersAsync();
                }

                ShouldScan = true;
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(StartScanningAsync), exc);
            }
        }

        public override async void Suspended()
        {
            base.Suspended();

            await StopScanningAsync();
        }

        public async Task StopScanningAsync()
        {
            try
            {
                // Cleared before stopping, so a scan-ended handler that is waiting in Task.Delay
                // will not start a new scan afterwards.
                ShouldScan = false;

                if (_bluetoothService.IsScanning)
                {
                    await _bluetoothService.StopScanningForControllersAsync();
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(StopScanningAsync), exc);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorStoppingTheScanning, 2000);
            }
        }

        private async void OnDeviceAuthenticated(Guid deviceId)
        {
            try
            {
                // The item is found by Id, or built from the Bluetooth service's connected
                // controller and put on top. Either way ConnectedItem is in the list, so
                // Controllers.First() below has at least one element.
                ConnectedItem = Controllers.SingleOrDefault(d => d.Controller.Id == deviceId);

                if (ConnectedItem == null)
                {
                    ConnectedItem = await CreateDeviceViewModelAsync(_bluetoothService.ConnectedController);
                    Controllers.Insert(0, ConnectedItem);
                }
                else
                {
                    var isConnectedItemIsFirst = (Controllers.First() == ConnectedItem);
                    if (Controllers.Count > 1 && !isConnectedItemIsFirst)
                    {
                        // An existing item is moved to index 0, which keeps the connected
                        // controller above the signal-sorted entries.
                        Controllers.Move(Controllers.IndexOf(ConnectedItem), 0);
                    }
                }

                ConnectedItem.IsConnected = true;
                ConnectedItem.IsBusy = false;
                ConnectedItem.IsConnecting = false;
                IsAppConnecting = false;

                // In the admin app, a controller without an admin password opens the password view
                // instead of closing the list.
                if (Syrovio.IsAdminApp && !ActiveController.HasAdminPassword)
                {
                    ControllerPasswordViewModel.Show(this);
                }
                else
                {
                    Close();
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnDeviceAuthenticated), exc);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringAuthentication, 2000);
            }
        }

        private async void OnScanningForControllersEnded(ScanningForControllersEndedMessage message)
        {
            try
            {
                RaisePropertyChanged(nameof(IsScanning));

                // Only a timeout-triggered end ages the list. Other ends skip this block but still
                // schedule the next scan.
                if (message.IsTriggeredByTimeout)
                {
                    var notConnectedControllerList = new System.Collections.Generic.List<ControllerViewModel>();
                    foreach (var controllerViewModel in Controllers)
                    {
                        // Items already marked old and not connected are removed. Visible items
                        // that are neither blinking nor busy are marked old. Because a discovery
                        // clears IsOld, an item that is not seen again before the next timeout
                        // scan end is dropped.
                        if (controllerViewModel.IsOld && !controllerViewModel.IsConnected)
                        {
                            notConnectedControllerList.Add(controllerViewModel);
                        }
                        else if (!controllerViewModel.IsBlinking && !controllerViewModel.IsBusy)
                        {
                            controllerViewModel.IsOld = true;
                        }
                    }

                    // Removal happens after the loop because the collection cannot change while it
                    // is being enumerated.
                    foreach (var controller in notConnectedControllerList)
                    {
                        Controllers.Remove(controller);
                    }

                    RaisePropertyChanged(nameof(NoControllersAvailable));

                    if (ShouldScan)
                    {
                        // The connected item's signal refresh is started but not awaited.
                        ConnectedItem?.UpdateSignalAsync();
                    }
                }

                if (!ShouldScan)
                {
                    return;
                }

                // ShouldScan is checked again after the delay, because scanning may have been
                // stopped while waiting.
                await Task.Delay(ScanningPeriod);

                if (ShouldScan)
                {
                    await StartScanningAsync();
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnScanningForControllersEnded), exc);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringScanningEnded, 2000);
            }
        }

        private void OnDeviceDiscovered(ControllerDiscoveredMessage message)
        {
            try
            {
                DeviceDiscovered(message.Device);
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnDeviceDiscovered), exc);
                UserDialogs.ShowErrorDialogAsync(AppResources.ErrorAfterDiscoveringController, 2000);
            }
        }

        private async void DeviceDiscovered(IDevice device)
        {
            try
            {
                // An unknown device is added; a known one gets its Controller replaced and its
                // IsOld flag cleared.
                var deviceViewModel = Controllers.SingleOrDefault(d => d.Controller.Id == device.Id);

                if (deviceViewModel == null)
                {
                    var newDeviceViewModel = await CreateDeviceViewModelAsync(device);
                    // Checked again after the await, because another discovery of the same Id may
                    // have added an item in the meantime.
                    if (Controllers.Any(d => d.Controller.Id == device.Id))
                    {
                        return;
                    }
                    AddOrUpdateDevicePositionOnList(newDeviceViewModel);

                    RaisePropertyChanged(nameof(NoControllersAvailable));
                }
                else
                {
                    // The deviation is computed before Controller is replaced, so it compares the
                    // stored reading with the new one. For example, -70 to -67 gives 3, which
                    // triggers repositioning.
                    var rssiDeviation = Math.Abs(deviceViewModel.Controller.Rssi - device.Rssi);

                    deviceViewModel.Controller = device;
                    deviceViewModel.IsOld = false;

                    if (rssiDeviation > IgnoredDeltaSignal)
                    {
                        AddOrUpdateDevicePositionOnList(deviceViewModel);
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(DeviceDiscovered), exc);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringScanningEnded, 2000);
            }
        }

        /// <summary>
        /// Finds a position by signal strength. The item first walks toward the front while it is
        /// stronger than its predecessor by at least IgnoredDeltaSignal, then toward the back while
        /// its successor is stronger by at least that much. For example, with [connected, -60, -80]
        /// a new item at -70 starts at 3, passes -80, stops at -60, and is inserted at 2.
        /// </summary>
        private void AddOrUpdateDevicePositionOnList(ControllerViewModel deviceViewModel)
        {
            try
            {
                var oldIndex = Controllers.IndexOf(deviceViewModel);
                //skip first connected controller
                var minIndex = 0;
                if (Controllers.Count > 0 && Controllers[0].IsConnected)
                {
                    minIndex = 1;
                }

                //go from end of list of controllers
                var newIndex = (oldIndex < 0) ? Controllers.Count : oldIndex;
                for (;
                    newIndex > minIndex;
                    newIndex--)
                {
                    if (deviceViewModel.RawSignalStrength - Controllers[newIndex - 1].RawSignalStrength < IgnoredDeltaSignal)
                    {
                        break;
                    }
                }

                for (;
                    newIndex + 1 < Controllers.Count;
                    newIndex++)
                {
                    if (Controllers[newIndex + 1].RawSignalStrength - deviceViewModel.RawSignalStrength < IgnoredDeltaSignal)
                    {
                        break;
                    }
                }

                //we have found the proper position
                if (oldIndex > -1)
                {
                    if (oldIndex != newIndex)
                    {
                        Controllers.Move(oldIndex, newIndex);
                    }
                }
                else
                {
                    Controllers.Insert(newIndex, deviceViewModel);
                }

                // A count of 1 means the list has just become non-empty.
                if (Controllers.Count == 1)
                {
                    RaisePropertyChanged(nameof(NoControllersAvailable));
                }
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(AddOrUpdateDevicePositionOnList), exc);
                throw;
            }
        }

        private void OnScanningForControllersStarted()
        {
            RaisePropertyChanged(nameof(IsScanning));
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage
            controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            try
            {
                switch (CurrentDeviceState)
                {
                    // ConnectedItem is cleared first, then the old item's flags are reset and the
                    // connect buttons are enabled again.
                    case ControllerState.Offline:
                        var oldConnectedItem = ConnectedItem;
                        ConnectedItem = null;
                        if (oldConnectedItem != null)
                        {
                            oldConnectedItem.IsConnected = false;
                            oldConnectedItem.IsBusy = false;
                            oldConnectedItem.IsConnecting = false;
                        }

                        IsAppConnecting = false;
                        break;

                    case ControllerState.Online:
                        // Not awaited, so it moves the item to the top and closes this view on its
                        // own.
                        OnDeviceAuthenticated(controllerConnectionStateMessage.BleController.Id);
                        break;
                }

                TryUpdateConnectedItemName();
            }
            catch (Exception exc)
            {
                Logger.Current.Exception(nameof(OnActiveControllerConnectionStateChangedAsync), exc);
            }
        }

        public override async void Close()
        {
            // Stopping first clears ShouldScan, which ends the rescan loop before the view closes.
            await StopScanningAsync();
            base.Close();
        }
    }
}
