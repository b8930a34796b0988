/*
 * Keeps a waiting screen open while the app tries to reconnect to the user's favorite controller
 * over Bluetooth, and closes it once the controller is online or the attempt is given up. Resumed
 * loads the favorite from the known-controllers store. When not connected, it scans briefly
 * (except on iOS) and then connects with a cancellable token. A lost or failed connection of the
 * favorite triggers a new attempt. Errors, authentication timeouts or cancellation, going offline
 * and the user commands all end in Cancel, which cancels a pending connect, closes the view and
 * calls the caller's OnClose. Whether an attempt may connect depends on visibility, tracked by
 * Resumed and Suspended.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using SQLite;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class SearchingControllerViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Filled in Start by a soft cast, so it is null when the screen was opened without this
        /// Parameter type; Cancel then skips the callback.
        /// </summary>
        private SearchingControllerViewModel.Parameter _parameter;
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private readonly IBleControllerManager _controllerManager;

        /// <summary>
        /// True between Resumed and Suspended. AttemptConnectionAsync connects only while it is
        /// set, so retries do not connect while the screen is hidden.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Null until Resumed loads a favorite, and set back to null when loading throws
        /// SQLiteException. The retry handlers and the status text check it.
        /// </summary>
        private ControllerInfo _favoriteController;
        private ICommand _goInDemoModeCommand;
        private ICommand _stopSearchingCommand;
        private ICommand _selectAnotherControllerCommand;
        private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
        /// <summary>
        /// Exists only while ConnectActiveControllerAsync runs, so Cancel can abort that connect;
        /// the finally block in AttemptConnectionAsync disposes and clears it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public SearchingControllerViewModel(IBluetoothService bluetoothService, IBleControllerManager controllerManager, IKnownControllersDataStore knownControllersDataStore, IEventAggregatorComponent eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _bluetoothService = bluetoothService;
            _controllerManager = controllerManager;
            _knownControllersDataStore = knownControllersDataStore;

            // look for favorite controller on search
            this.EventAggregator.Subscribe<ControllerLostEvent, IDevice>(OnDeviceLost, ThreadOption.PublisherThread);
            // The offline message sent by the app object closes this screen through Cancel.
            global::Xamarin.Forms.MessagingCenter.Subscribe<SyrovioFormsApp>(this, "AppGoOfflineMessage", OnAppGoOffline);

            // Authentication timeouts and connection errors end the search. With
            // ThreadOption.PublisherThread, these handlers run on the thread that publishes the
            // event.
            this.EventAggregator.Subscribe<ControllerAuthenticationTimeOutEvent, IBleController>(OnControllerAuthenticationTimeOut, ThreadOption.PublisherThread);

            this.EventAggregator.Subscribe<Events.ErrorDuringConnectionEvent, IDevice>(OnErrorDuringConnection, ThreadOption.PublisherThread);

            this.EventAggregator.Subscribe<Events.ConnectionFailledNoName, IDevice>(ActiveControllerDidNotConnect, ThreadOption.PublisherThread);
            // IsSearching has no setter, so it stays true for the life of the view model.
            this.IsSearching = true;
        }

        /// <summary>
        /// Handles a failed connection only for the favorite: it scans first, then starts a new
        /// attempt without awaiting it.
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

        /// <summary>
        /// Status text naming the favorite, preferring the user-given name. For example, an empty
        /// UserName and Name "Pump A" give SearchingFor followed by 'Pump A' .... It is empty when
        /// there is no favorite.
        /// </summary>
        public string SearchingControllerstring
        {
            get
            {
                if (!this.ShouldConnectToFavoriteController)
                    return string.Empty;
                
                string deviceName = string.IsNullOrEmpty(_favoriteController.UserName) ? _favoriteController.Name : _favoriteController.UserName;
                return $"{AppResources.SearchingFor} '{deviceName}' ...";
            }
        }

        public string InfoMessage => DataContainer.OnConnectionMessage;

        public bool IsSearching { get; }

        private bool AutoConnectionActive { get; set; }

        private bool ShouldConnectToFavoriteController => _favoriteController != null;

        public ICommand SelectAnotherControllerCommand => _selectAnotherControllerCommand ?? (_selectAnotherControllerCommand = new Command(SelectAnotherController));

        public ICommand StopSearchingCommand => _stopSearchingCommand ?? (_stopSearchingCommand = new Command(StopSearching));

        /// <summary>
        /// Does nothing once connected. Otherwise the favorite is removed from the Bluetooth
        /// service's connection list and ReconnectingStopped is set on the controller manager
        /// before the screen is cancelled.
        /// </summary>
        private void StopSearching()
        {
            if (_bluetoothService.IsConnected)
                return;

            if (_favoriteController != null)
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);

            _controllerManager.ReconnectingStopped = true;
            Cancel();
        }

        public ICommand GoInDemoModeCommand => _goInDemoModeCommand ?? (_goInDemoModeCommand = new Command(SelectControllerType));

        /// <summary>
        /// Backs GoInDemoModeCommand. It is ignored when connected; otherwise it drops the favorite
        /// from the connection list and opens a modal controller type picker whose close callback
        /// finishes the job.
        /// </summary>
        private void SelectControllerType()
        {
            if (_bluetoothService.IsConnected)
                return;

            if (_favoriteController != null)
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);

            _selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true) {
                OnClose = OnCloseSelectControllerTypeView
            };
            this.ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
        }

        /// <summary>
        /// Reads the type chosen in the picker from the stored parameter, enables demo mode with
        /// it, then ends this search.
        /// </summary>
        private void OnCloseSelectControllerTypeView()
        {
            _controllerManager.EnableDemoMode(_selectControllerTypeViewModelParameters.ControllerType);
            Cancel();
        }

        /// <summary>
        /// The authentication-cancelled subscription is made here on the injected aggregator, which
        /// Cleanup unsubscribes from.
        /// </summary>
        public override void Start()
        {
            base.Start();

            _eventAggregator.Subscribe<ControllerAuthenticationCancelledEvent, IBleController>(OnAuthenticationCancelled, ThreadOption.PublisherThread);
            _parameter = ClassParameter as SearchingControllerViewModel.Parameter;
        }

        private void OnAuthenticationCancelled(IBleController bleController)
        {
            Cancel();
        }

        /// <summary>
        /// Connection state has changed
        /// </summary>
        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            try
            {
                // Ignores every state except Online. Once online, the search screen is cancelled
                // before the password check.
                if (CurrentDeviceState != ControllerState.Online)
                    return;

                Cancel();

                /* Here we track if the password is already set.
                 * If not, the password dialog is displayed.
                 */
                if (Syrovio.IsAdminApp && !_controllerManager.ActiveController.HasAdminPassword && !_controllerManager.IsDisconnectedForSuspend)
                    ControllerPasswordViewModel.Show(this);
            }
            catch (Exception e)
            {
                // Failures are logged and then rethrown to the caller.
                Logger.Current.Exception($"{nameof(OnActiveControllerConnectionStateChangedAsync)}", e);
                throw;
            }
        }

        private void OnAppGoOffline(SyrovioFormsApp app)
        {
            Cancel();
        }

        /// <summary>
        /// Reacts only when the lost device is the favorite: after the 300 ms pause it starts a new
        /// attempt without awaiting it. Errors raised before that call are logged.
        /// </summary>
        protected async void OnDeviceLost(IDevice device)
        {
            try
            {
                if (_favoriteController?.Id == device.Id)
                {
                    // wait a bit to prevent multiple retries and to make sure everything closed properly
                    await Task.Delay(300);
                    AttemptConnectionAsync(device.Id);
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"{nameof(OnDeviceLost)}", e);
            }
        }

        /// <summary>
        /// On platforms other than iOS, and only when no scan is already running, it scans for 4000
        /// ms and then stops. On iOS, or during an ongoing scan, it returns at once.
        /// </summary>
        private async Task EnsureSearchHasBeenDoneAtLeastOnes()
        {
            if (Device.RuntimePlatform != Device.iOS && !_bluetoothService.IsScanning)
            {
                // scan for a while, prevent iOS Not Supported crashes
                await _bluetoothService.StartScanningForControllersAsync();
                await Task.Delay(4000);
                await _bluetoothService.StopScanningForControllersAsync();
            }
        }

        /// <summary>
        /// Always runs the scan step first, then connects only if a favorite exists and the screen
        /// is visible. A TaskCanceledException ends the attempt quietly. Any other failure is
        /// logged and the method calls itself again, so retries go on until a connect succeeds or
        /// is cancelled, or the screen is hidden or has no favorite.
        /// </summary>
        private async Task AttemptConnectionAsync(Guid deviceId)
        {
            await EnsureSearchHasBeenDoneAtLeastOnes();

            if (ShouldConnectToFavoriteController && _isVisible)
            {
                try
                {
                    // Refreshes the status text so it names the favorite being connected to.
                    RaisePropertyChanged(() => SearchingControllerstring);
                    // tries to connect ignoring any of the bluetooth discoveries
                    _cancellationTokenSource = new CancellationTokenSource();
                    await _controllerManager.ConnectActiveControllerAsync(deviceId, _cancellationTokenSource.Token);
                }
                catch (TaskCanceledException)
                {
                    // throw away task, no connection
                }
                catch (Exception e)
                {
                    Logger.Current.Exception($"{nameof(AttemptConnectionAsync)}", e);
                    await AttemptConnectionAsync(deviceId);
                }
                finally
                {
                    // Runs once per call level. After a retry, the inner call has already cleared
                    // the source, so the outer level only removes the device from the connection
                    // list again.
                    _cancellationTokenSource?.Dispose();
                    _cancellationTokenSource = null;
                    _bluetoothService.RemoveFromConnectionList(deviceId);
                }
            }
        }

        public override async void Resumed()
        {
            Guid deviceId = default(Guid);
            base.Resumed();
            _isVisible = true;

            // When a favorite id is stored, its record is loaded; a SQLite error leaves no
            // favorite, so no connection is attempted. Without a stored id, the earlier
            // _favoriteController value is kept.
            var favoriteControllerId = _controllerManager.GetFavoriteControllerId();
            if (favoriteControllerId.HasValue)
            {
                deviceId = favoriteControllerId.Value;
                try
                {
                    _favoriteController = await _knownControllersDataStore.LoadAsync(deviceId);
                }
                catch (SQLiteException)
                {
                    _favoriteController = null;
                }
            }
            // When already connected there is nothing to wait for, so the screen is cancelled;
            // otherwise a connection attempt is made.
            if (_bluetoothService.IsConnected == false)
                await AttemptConnectionAsync(deviceId);
            else
                Cancel();
        }

        public override Task Cleanup()
        {
            // Removes the subscriptions on the injected aggregator, including the one made in
            // Start.
            _eventAggregator.UnsubscribeAll();
            return base.Cleanup();
        }

        /// <summary>
        /// Works like StopSearching, but after cancelling it replaces the navigation with the list
        /// of available controllers.
        /// </summary>
        private void SelectAnotherController()
        {
            if (_bluetoothService.IsConnected)
                return;

            if (_favoriteController != null)
                _bluetoothService.RemoveFromConnectionList(_favoriteController.Id);

            _controllerManager.ReconnectingStopped = true;
            Cancel();
            this.ShowAsCleanViewModel<AvailableControllerListViewModel>();
        }

        public override void Suspended()
        {
            base.Suspended();
            // Marks the screen as hidden so pending retries do not start a connect.
            _isVisible = false;
        }

        protected override void Cancel()
        {
            // The token is cancelled first so a running connect is aborted before the view closes;
            // afterwards OnClose lets the opener react.
            _cancellationTokenSource?.Cancel();

            base.Cancel();

            Close(this);
            _parameter?.OnClose.Invoke();
        }

        /// <summary>
        /// Lets the opener pass a callback that Cancel invokes after closing this screen.
        /// </summary>
        public new class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Action OnClose { get; set; }
        }
    }
}
