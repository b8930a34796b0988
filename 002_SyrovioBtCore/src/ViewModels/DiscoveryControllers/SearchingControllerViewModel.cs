/*
 * Shows a searching screen that tries to reconnect over BLE to the stored favorite controller, and
 * closes once a connection comes online or the user stops, enters demo mode or picks another
 * controller. When the view appears, it loads the favorite from the known-controllers store and
 * runs a short scan on non-iOS platforms. It then connects through the controller manager with a
 * cancellation token. Lost-device and failed-connection events for the favorite lead to a new
 * attempt; errors, authentication timeout or cancellation, and the app going offline all lead to
 * Cancel. Cancel aborts the pending connect, closes the view and calls the caller's OnClose
 * callback. A static counter goes up in the constructor and down in Cleanup.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationWizard;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Events;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace Syrovio.Bt.Core.ViewModels.DiscoveryControllers
{
    [Permission(AppType.Control)]
    public class SearchingControllerViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Goes up once per construction and down in Cleanup, and the guard there keeps it from
        /// dropping below zero.
        /// </summary>
        public static int InstancesCount { get; private set; }

        private Parameter _parameter;
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        /// <summary>
        /// Set true in ViewAppeared and false in Suspended; connection attempts that start while it
        /// is false stop before connecting.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Stays null when no favorite id is stored or loading it throws SQLiteException; a null
        /// here means every connection attempt stops early.
        /// </summary>
        private ControllerInfo _favoriteController;

        private ICommand _goInDemoModeCommand;
        private ICommand _stopSearchingCommand;
        private ICommand _selectAnotherControllerCommand;
        private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
        /// <summary>
        /// Created fresh for each connect call and disposed and nulled in that call's finally;
        /// Cancel uses it to abort a connect that is still running.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal) { }
            /// <summary>
            /// Invoked at the end of Cancel when a Parameter was passed in.
            /// </summary>
            public Action OnClose { get; set; }
        }

        public SearchingControllerViewModel(IBluetoothService bluetoothService, IKnownControllersDataStore knownControllersDataStore)
        {
            _bluetoothService = bluetoothService;
            _knownControllersDataStore = knownControllersDataStore;

            // The event-aggregator subscriptions made here are all removed by UnsubscribeAll in
            // Cleanup.
            EventAggregator.Subscribe<ControllerLostEvent, IDevice>(OnDeviceLost);
            MessagingCenter.Subscribe<PlatformFormsApp>(this, "AppGoOfflineMessage", OnAppGoOffline);
            EventAggregator.Subscribe<ControllerAuthenticationTimeOutEvent, IBleController>(OnControllerAuthenticationTimeOut);
            EventAggregator.Subscribe<ErrorDuringConnectionEvent, IDevice>(OnErrorDuringConnection);
            EventAggregator.Subscribe<ConnectionFailledNoName, IDevice>(ActiveControllerDidNotConnect);

            IsSearching = true;

            InstancesCount++;
        }

        /// <summary>
        /// Reacts only when the failing device is the favorite: it scans first and then starts a
        /// new attempt without awaiting it.
        /// </summary>
        private async void ActiveControllerDidNotConnect(IDevice device)
        {
            if (device.Id == _favoriteController?.Id)
            {
                await EnsureSearchHasBeenDoneAtLeastOnes();
                AttemptConnectionAsync(device.Id);
            }
        }

        private void OnErrorDuringConnection(IDevice obj)
        {
            Cancel();
        }

        private void OnControllerAuthenticationTimeOut(IBleController obj)
        {
            Cancel();
        }

        public string SearchingControllerstring
        {
            get
            {
                // Returns an empty label when there is no favorite, since there is no name to
                // show.
                if (!ShouldConnectToFavoriteController)
                {
                    return string.Empty;
                }
                // Prefers the name the user assigned; with an empty UserName and a Name of "Hall",
                // the label reads "Hall".
                var name = string.IsNullOrEmpty(_favoriteController.UserName) ? _favoriteController.Name : _favoriteController.UserName;
                return $"{AppResources.SearchingFor} '{name}' ...";
            }
        }

        public string InfoMessage => DataContainer.OnConnectionMessage;

        public bool IsSearching { get; }

        bool AutoConnectionActive { get; set; }

        bool ShouldConnectToFavoriteController => _favoriteController != null;

        public ICommand SelectAnotherControllerCommand => _selectAnotherControllerCommand ?? (_selectAnotherControllerCommand = new Command(SelectAnotherController));
        
        public ICommand StopSearchingCommand => _stopSearchingCommand ?? (_stopSearchingCommand = new Command(StopSearching));

        /// <summary>
        /// Does nothing once connected; otherwise it drops the favorite from the connection list
        /// and sets ReconnectingStopped before closing.
        /// </summary>
        private void StopSearching()
        {
            if (_bluetoothService.IsConnected)
            {
                return;
            }

            if (_favoriteController != null)
            {
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);
            }

            BleControllerManager.ReconnectingStopped = true;

            Cancel();
        }

        public ICommand GoInDemoModeCommand => _goInDemoModeCommand ?? (_goInDemoModeCommand = new Command(SelectControllerType));

        private void SelectControllerType()
        {
            if (_bluetoothService.IsConnected)
            {
                return;
            }

            if (_favoriteController != null)
            {
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);
            }

            // The OnClose callback keeps this parameter object so the controller type chosen in
            // the modal can be read after the modal closes.
            _selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true)
            {
                OnClose = OnCloseSelectControllerTypeView
            };

            this.ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
        }

        private void OnCloseSelectControllerTypeView()
        {
            // Enables demo mode with the type the modal stored on the shared parameter object,
            // then closes this screen.
            BleControllerManager.EnableDemoMode(_selectControllerTypeViewModelParameters.ControllerType);
            Cancel();
        }

        public override void Start()
        {
            base.Start();
            EventAggregator.Subscribe<ControllerAuthenticationCancelledEvent, IBleController>(OnAuthenticationCancelled);
            // Stays null when ClassParameter is not a Parameter, and Cancel then skips the OnClose
            // callback.
            _parameter = ClassParameter as Parameter;
        }

        private void OnAuthenticationCancelled(IBleController bleController)
        {
            Cancel();
        }

        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            try
            {
                // Only the online state closes this screen; any other state leaves the search
                // running.
                if (CurrentDeviceState != ControllerState.Online)
                {
                    return;
                }

                Cancel();
                if (Syrovio.IsAdminApp && !BleControllerManager.ActiveController.HasAdminPassword && !BleControllerManager.IsDisconnectedForSuspend)
                {
                }
            }
            catch (Exception e)
            {
                Helpers.Logger.Current.Exception("OnActiveControllerConnectionStateChangedAsync", e);
                // The exception is logged and then rethrown to the caller.
                throw;
            }
        }

        private void OnAppGoOffline(PlatformFormsApp app)
        {
            Cancel();
        }

        protected async void OnDeviceLost(IDevice device)
        {
            try
            {
                // Waits 300 ms before retrying, and only for the favorite's device.
                if (_favoriteController?.Id == device.Id)
                {
                    await Task.Delay(300);
                    AttemptConnectionAsync(device.Id);
                }
            }
            catch (Exception e)
            {
                Helpers.Logger.Current.Exception("OnDeviceLost", e);
            }
        }

        private async Task EnsureSearchHasBeenDoneAtLeastOnes()
        {
            // Skips the scan on iOS or when a scan is already running; otherwise it starts a
            // low-power scan with the argument 10000, waits 4 s and stops it.
            if (Device.RuntimePlatform != Device.iOS && !_bluetoothService.IsScanning)
            {
                await _bluetoothService.StartScanningForControllersAsync(Plugin.BLE.Abstractions.Contracts.ScanMode.LowPower, 10000);
                await Task.Delay(4000);
                await _bluetoothService.StopScanningForControllersAsync();
            }
        }

        private async Task AttemptConnectionAsync(Guid deviceId)
        {
            await EnsureSearchHasBeenDoneAtLeastOnes();

            // The scan above still runs before this check, which stops the attempt when there is
            // no favorite or the view is hidden.
            if (!ShouldConnectToFavoriteController || !_isVisible)
            {
                return;
            }

            try
            {
                // Refreshes the "searching for" label before the connect begins.
                RaisePropertyChanged(nameof(SearchingControllerstring));

                _cancellationTokenSource = new System.Threading.CancellationTokenSource();

                await BleControllerManager.ConnectActiveControllerAsync(deviceId, _cancellationTokenSource.Token);

                return;
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                Helpers.Logger.Current.Exception("AttemptConnectionAsync", e);
                // Any other failure is logged and retried by recursing with the same id; each
                // retry checks the favorite and visibility again first.
                await AttemptConnectionAsync(deviceId);
            }
            finally
            {
                // Runs after success, cancellation or failure: it releases the token so a later
                // Cancel has nothing to cancel, and it removes the device from the connection
                // list.
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;

                _bluetoothService.RemoveFromConnectionList(deviceId);
            }
        }

        public override async void ViewAppeared()
        {
            // Stays Guid.Empty when no favorite id is stored.
            var controllerId = default(Guid);
            base.ViewAppeared();

            _isVisible = true;
            var favoriteControllerId = BleControllerManager.GetFavoriteControllerId();
            if (favoriteControllerId.HasValue)
            {
                controllerId = favoriteControllerId.Value;
                try
                {
                    _favoriteController = await _knownControllersDataStore.LoadAsync(controllerId);
                }
                catch (SQLite.SQLiteException)
                {
                    // A store error is treated the same as having no favorite.
                    _favoriteController = null;
                }
            }

            // If a connection already exists, the screen closes right away instead of searching.
            if (!_bluetoothService.IsConnected)
            {
                await AttemptConnectionAsync(controllerId);
            }
            else
            {
                Cancel();
            }
        }

        public override Task Cleanup()
        {
            EventAggregator.UnsubscribeAll();

            if (InstancesCount > 0)
            {
                InstancesCount--;
            }

            return base.Cleanup();
        }

        /// <summary>
        /// Does the same as StopSearching, but it awaits Cancel before showing the controller list
        /// as a clean view model.
        /// </summary>
        private async void SelectAnotherController()
        {
            if (_bluetoothService.IsConnected)
            {
                return;
            }

            if (_favoriteController != null)
            {
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);
            }

            BleControllerManager.ReconnectingStopped = true;
            await Cancel();
            this.ShowAsCleanViewModel<AvailableControllersListViewModel>();
        }

        public override void Suspended()
        {
            base.Suspended();
            // Marking the view hidden makes later connection attempts stop at the visibility
            // check.
            _isVisible = false;
        }
        /// <summary>
        /// The token is cancelled first so a running connect ends with TaskCanceledException. Base
        /// cancel, Close and the caller's callback then run in that order, and the method returns
        /// true in every case.
        /// </summary>
        protected override async Task<bool> Cancel()
        {
            _cancellationTokenSource?.Cancel();
            await base.Cancel();
            await Close();
            _parameter?.OnClose();
            return true;
        }
    }
}
