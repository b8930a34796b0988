/*
 * Keeps track of the BLE controllers the app links to, decides which one is active, and checks
 * each new link against a password before accepting it. The Connect methods only record the device
 * Id the caller wants, in one of two Guid fields, and ask the Bluetooth service to connect. The
 * connected event then runs OnDeviceConnectedAsync, which drops devices nobody asked for. For a
 * wanted device it finds stored info by serial number, compares the device password, and may
 * prompt the user and reconnect. Then it adds the controller to the connected set and, for the
 * active request, loads startup data and publishes the Online state. The disconnect and lost paths
 * clear those Guid fields, shrink the set, publish Offline and save the last access time. A
 * favorite Id kept in settings lets a resume of the app offer to reconnect after a disconnect made
 * for suspend.
 */
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.DemoMode.Builders;
using Syrovio.Xamarin.Core.ControllerCommunication.DemoMode.Devices;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Events.CurrentController;
using Syrovio.Xamarin.Core.Messages;
using Syrovio.Xamarin.Core.Messages.Badge;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewPresenter;
using Plugin.Badge.Abstractions;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Settings.Abstractions;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
    public class BleControllerManager : IBleControllerManager
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IBluetoothService _bluetoothService;
        private readonly IUserDialogs _userDialogs;
        private readonly ISettings _settingsService;        
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private readonly IBleControllerFactory _controllerFactory;
        /// <summary>
        /// Milliseconds waited after building the controller and before reading its password, so a
        /// 1000 value means a one second pause.
        /// </summary>
        protected const int DelayBeforeAuthenticationAndOnline = 1000;
        private readonly IImprovedFirmwareUpdateService _improvedFirmwareUpdateService;
        /// <summary>
        /// The single controller the app works with, or null when there is none; it can also be a
        /// fake controller set by EnableDemoMode.
        /// </summary>
        private IBleController _activeController;
        /// <summary>
        /// A controller whose password the user typed correctly while its link was closed and
        /// reopened. When the next connected event carries the same Id, its ControllerInfo is
        /// reused and the serial lookup and password check are skipped. It is cleared on success
        /// and in OnConnectionErrorDuringLoad.
        /// </summary>
        private IBleController _authenticatedControllerWaitingToConnectBack;

        /// <summary>
        /// Id of the device asked to connect as the active controller; Guid.Empty means no such
        /// request. OnDeviceConnectedAsync compares it to choose between the full startup load and
        /// a plain notification start.
        /// </summary>
        private Guid _controllerToConnectAsActive;

        /// <summary>
        /// Id of the device asked to connect without becoming active. A connected event whose
        /// device matches neither this field nor the active one is disconnected at once.
        /// </summary>
        private Guid _controllerToConnectAsNotActive;

        public IBleController ActiveController
        {
            get
            {
                return _activeController;
            }
            private set
            {
                // Only assigns; no event is raised here, because callers publish the connection
                // state messages themselves.
                if (_activeController != value)
                {
                    _activeController = value;
                }
            }
        }

        /// <summary>
        /// A HashSet, so adding the same controller twice keeps one entry. Lookups by device use
        /// the Id, while Remove and Contains follow the controllers' own equality.
        /// </summary>
        public ICollection<IBleController> ConnectedAndAuthenticatedControllers { get; }
        public BleControllerManager(
            IBluetoothService bleService,
            IUserDialogs userDialogs,
            ISettings settingsService,
            IKnownControllersDataStore knownControllersDataStore,
            IBleControllerFactory controllerFactory,
            IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _bluetoothService = bleService;
            _userDialogs = userDialogs;
            _settingsService = settingsService;
            _controllerFactory = controllerFactory;
            _knownControllersDataStore = knownControllersDataStore;
            ConnectedAndAuthenticatedControllers = new HashSet<IBleController>();
            // The resume message sent by SyrovioFormsApp runs OnAppResumed, which may open the
            // reconnect screen.
            global::Xamarin.Forms.MessagingCenter.Subscribe<SyrovioFormsApp>(
                this,
                "AppResumedMessage",
                OnAppResumed);

            _eventAggregator.GetEvent<ControllerDisconnectedEvent>().Subscribe(OnDeviceDisconnected);
            // The connected event drives the whole authentication flow. The other handlers keep
            // the set and the request fields in step with link loss and failures.
            _eventAggregator.GetEvent<ControllerConnectedEvent>().Subscribe(OnDeviceConnectedAsync);
            _eventAggregator.GetEvent<ControllerLostEvent>().Subscribe(OnDeviceLost);
            _eventAggregator.GetEvent<ErrorConnectingToControllerEvent>().Subscribe(OnErrorConnectingToController);
        }

        /// <summary>
        /// A failed connection clears only the active request; a pending non-active request for the
        /// same device stays set.
        /// </summary>
        private void OnErrorConnectingToController(IDevice obj)
        {
            if (_controllerToConnectAsActive == obj.Id)
            {
                _controllerToConnectAsActive = Guid.Empty;
            }
        }

        public bool AutoConnectionActive { get; private set; }
        

        public async Task UpdateControllerInfoInDataStoreAsync(ControllerInfo controllerInfo)
        {
            await _knownControllersDataStore.SaveOrUpdateAsync(controllerInfo);
        }

        public Guid? GetFavoriteControllerId()
        {
            // A missing or empty value yields null. Any other value goes to Guid.Parse, which
            // throws FormatException if it is not a Guid string as written by
            // SaveFavoriteControllerId.
            var favoriteControllerId = _settingsService.GetValueOrDefault("FavoriteDeviceId", string.Empty);

            if (!string.IsNullOrEmpty(favoriteControllerId))
            {
                return Guid.Parse(favoriteControllerId);
            }

            return null;
        }

        /// <summary>
        /// The returned task covers only the connect request. Authentication happens later in
        /// OnDeviceConnectedAsync, which keeps this device and starts its notifications but leaves
        /// ActiveController unchanged and skips the startup loads.
        /// </summary>
        public Task ConnectGenericControllerAsync(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            _controllerToConnectAsNotActive = bleDevice.Id;
            return _bluetoothService.ConnectControllerAsync(bleDevice);
        }

        public Task ConnectActiveControllerAsync(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            // Recorded before connecting, so the connected event that follows finds the Id and
            // runs the full active load.
            _controllerToConnectAsActive = bleDevice.Id;
            return _bluetoothService.ConnectControllerAsync(bleDevice);
        }

        public async Task ConnectActiveControllerAsync(Guid deviceId, CancellationToken token)
        {
            // Guid.Empty is rejected because it is the value that means no request.
            if (deviceId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            _controllerToConnectAsActive = deviceId;
            await _bluetoothService.ConnectToDeviceByIdAsync(deviceId, token);
        }

        /// <summary>
        /// The flag is set before disconnecting so that DisconnectControllerAsync keeps the
        /// favorite Id, which OnAppResumed needs. It is reset only when a controller becomes active
        /// again.
        /// </summary>
        public async Task DisconnectControllerForBackGroundAsync(IBleController controller)
        {
            IsDisconnectedForSuspend = true;
            await DisconnectControllerAsync(controller);
        }

        public async Task DisconnectControllerAsync(IBleController controller)
        {            
            // The matching request is cleared first, so a connected event that arrives later for
            // this device is treated as unrequested and dropped.
            if (_controllerToConnectAsNotActive == controller.Id)
            {
                _controllerToConnectAsNotActive = Guid.Empty;
            } 
            else if (_controllerToConnectAsActive == controller.Id) 
            {
                _controllerToConnectAsActive = Guid.Empty;
            }

            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }

            // A controller that is not in the set returns here, and its BLE link is not closed by
            // this method.
            if (!ConnectedAndAuthenticatedControllers.Contains(controller))
            {
                return;
            }

            controller.StopNotifications();
            // Last access is saved before the controller leaves the set and before any Offline
            // message is published.
            await UpdateTheConnectionTimeAndPersist(controller);
            ConnectedAndAuthenticatedControllers.Remove(controller);
            _eventAggregator.GetEvent<GenericControllerConnectionStateEvent>().Publish(
                new ControllerConnectionStateMessage(controller, ControllerState.Offline, false));

            if (controller == ActiveController)
            {
                ActiveController = null;
                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Publish(
                    new ControllerConnectionStateMessage(controller, ControllerState.Offline, false));

                // A plain user disconnect forgets the favorite, so a later resume will not offer
                // to reconnect; a suspend disconnect keeps it.
                if (!IsDisconnectedForSuspend)
                {
                    ClearFavoriteControllerId();
                }
            }

            await _bluetoothService.DisconnectControllerAsync(controller.BleDevice);
        }

        /// <summary>
        /// Stamps LastAccess with local time and saves the whole ControllerInfo through the data
        /// store.
        /// </summary>
        private async Task UpdateTheConnectionTimeAndPersist(IBleController controller)
        {
            controller.ControllerInfo.LastAccess = DateTime.Now;
            await UpdateControllerInfoInDataStoreAsync(controller.ControllerInfo);
        }

        /// <summary>
        /// Handles a link that dropped on its own. Unlike DisconnectControllerAsync, it makes no
        /// BLE disconnect call, keeps the favorite Id, and passes true instead of false as the last
        /// argument of the active Offline message.
        /// </summary>
        private async void OnDeviceLost(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }
            if (_controllerToConnectAsNotActive == bleDevice.Id)
            {
                _controllerToConnectAsNotActive = Guid.Empty;
            }
            else if (_controllerToConnectAsActive == bleDevice.Id)
            {
                _controllerToConnectAsActive = Guid.Empty;
            }

            // Matched by Id because the event carries only the IDevice, not the controller.
            var device = ConnectedAndAuthenticatedControllers.FirstOrDefault(controller => controller.Id.Equals(bleDevice.Id));
            if (device == null) return;

            ConnectedAndAuthenticatedControllers.Remove(device);

            _eventAggregator.GetEvent<GenericControllerConnectionStateEvent>().Publish(
                new ControllerConnectionStateMessage(device, ControllerState.Offline, false));

            if (ActiveController == device)
            {
                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Publish(
                new ControllerConnectionStateMessage(ActiveController, ControllerState.Offline, true));
             
                ActiveController = null;
            }
            // Notifications stop and the access time is saved only after the Offline messages are
            // out.
            device.StopNotifications();
            await UpdateTheConnectionTimeAndPersist(device);
        }

        private void OnDeviceDisconnected(IDevice bleDevice)
        {
        }


        /// <summary>
        /// Acts only when a suspend disconnect happened, a favorite is stored and nothing is
        /// active. After half a second it sets the waiting text and shows
        /// SearchingControllerViewModel as a modal page. Being async void, it records errors with
        /// Track instead of throwing.
        /// </summary>
        private async void OnAppResumed(SyrovioFormsApp app)
        {
            try
            {
                var favId = GetFavoriteControllerId();
                if (IsDisconnectedForSuspend && favId != null && ActiveController == null)
                {
                    await Task.Delay(500);
                    DataContainer.OnConnectionMessage = AppResources.WaitingToReconnect;
                    var request = new MvxViewModelRequest(typeof(SearchingControllerViewModel),
                        new MvxBundle(), new MvxBundle(new Dictionary<string, string>
                        {
                            {"RequestType", RequestType.Modal.ToString()}
                        }), MvxRequestedBy.Unknown);

                    var presenter = Mvx.Resolve<MasterDetailViewPresenter>();
                    presenter.Show(request);
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, this.GetType().Name);
            }
        }

        /// <summary>
        /// Set true by DisconnectControllerForBackGroundAsync; set false only when a controller
        /// becomes active.
        /// </summary>
        public bool IsDisconnectedForSuspend { get; private set; }
        /// <summary>
        /// Set true after an authentication timeout or a load error, and false when a controller
        /// becomes active.
        /// </summary>
        public bool ReconnectingStopped { get; set; }

        /// <summary>
        /// Runs for every connected event. It drops unrequested devices, builds or reuses the
        /// controller, and checks the device password against the stored one, prompting the user if
        /// needed. Then it adds the controller to the set and, for the active request, loads
        /// startup data and makes it active. Every failure ends in the outer catch, which closes
        /// the link.
        /// </summary>
        [MethodTimerAspect]
        private async void OnDeviceConnectedAsync(IDevice device)
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            IBleController connectedController = null;

            // Both exits of this branch hide the loading dialog shown above.
            if (_controllerToConnectAsNotActive != device.Id &&
                _controllerToConnectAsActive != device.Id)
            {
                try
                {
                    await _bluetoothService.DisconnectControllerAsync(device);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception("DisconnectControllerAsyncfor not expected controller", ex);
                    _userDialogs.HideLoading();
                    return;
                }

                _userDialogs.HideLoading();
                return;
            }

            Logger.Current.Debug("StartingOnDeviceConnectedAsync");



            try
            {
                // This is the second connect after a successful prompt; the password was already
                // accepted, so no check runs.
                if (_authenticatedControllerWaitingToConnectBack != null &&
                    _authenticatedControllerWaitingToConnectBack.Id == device.Id)
                {
                    connectedController =
                        _controllerFactory.CreateController(device,
                            _authenticatedControllerWaitingToConnectBack.ControllerInfo);
                }
                else
                {
                    var deviceSerialNumber = string.Empty;
                    try
                    {
                        deviceSerialNumber = await GetDeviceSerialNumberAsync(device);
                    }
                    catch (TimeoutException ex)
                    {
                        // Resets state and alerts, then rethrows so that the outer catch closes
                        // the link.
                        OnConnectionErrorDuringLoad(device);
                        throw;
                    }

                    // Lookup is by serial number because the same serial can appear under a new
                    // device Id. For example, a record stored under Id A is removed and saved
                    // again under the current Id B.
                    var knownControllerInfo =
                        await _knownControllersDataStore.LoadControllerBySerialNumberAsync(deviceSerialNumber);

                    var password = string.Empty;

                    if (knownControllerInfo != null)
                    {
                        if (knownControllerInfo.Id != device.Id)
                        {
                            await _knownControllersDataStore.RemoveAsync(knownControllerInfo);

                            knownControllerInfo.Id = device.Id;
                            await _knownControllersDataStore.SaveOrUpdateAsync(knownControllerInfo);
                        }

                        // The expected password depends on the app flavor. An unknown device
                        // leaves it empty.
                        password = Syrovio.IsAdminApp ? knownControllerInfo.AdminPassword : knownControllerInfo.UserPassword;
                    }
                    else
                    {
                        knownControllerInfo = new ControllerInfo(new ParameterFactory(device));
                    }

                    connectedController =
                        _controllerFactory.CreateController(device, knownControllerInfo);

                    await Task.Delay(DelayBeforeAuthenticationAndOnline);
                    var passwordParam = Syrovio.IsAdminApp
                 ? connectedController.ControllerInfo
                 .GetParameter(x => x.AdminPassword)
                 : connectedController.ControllerInfo
                 .GetParameter(x => x.UserPassword);

                    var passwordFromDevice = string.Empty;
                    Exception exception = null;
                    try
                    {
                        // Both catches only store the exception so that the switch below can
                        // disconnect before rethrowing.
                        passwordFromDevice = await Utils.Utils.Measure(async () => await passwordParam.GetAsync(), "passwordParam.GetAsync");
                    }
                    catch (TimeoutException ex)
                    {
                        exception = ex;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    // Type patterns are tried in order and never match null, so no case runs when
                    // the read succeeded. The TimeoutException case must stay above the general
                    // case. ExceptionDispatchInfo rethrows with the original stack into the outer
                    // catch.
                    switch (exception)
                    {
                        case TimeoutException ex:
                            if (connectedController.BleDevice.State == DeviceState.Connected)
                            {
                                await _bluetoothService.DisconnectControllerAsync(connectedController.BleDevice);
                            }

                            OnConnectionErrorDuringLoad(device);
                            Logger.Current.Exception("OnDeviceConnectedAsync", ex);
                            ExceptionDispatchInfo.Capture(ex).Throw();
                            break;
                        case Exception ex:
                            if (connectedController.BleDevice.State == DeviceState.Connected)
                            {
                                await _bluetoothService.DisconnectControllerAsync(connectedController.BleDevice);
                            }

                            OnConnectionErrorDuringLoad(device);
                            ExceptionDispatchInfo.Capture(ex).Throw();
                            break;
                    }
                    
                    // An empty device password means no password check. The admin app instead
                    // tests the operation timer, and when it has run out the device is dropped,
                    // reconnecting stops and the timeout event is published.
                    if (string.IsNullOrEmpty(passwordFromDevice))
                    {
                        try
                        {
                            var isTimeOutExpired = await IsTimeOutExpiredAsync(connectedController);
                            if (isTimeOutExpired)
                            {
                                await _bluetoothService.DisconnectControllerAsync(connectedController.BleDevice);
                                _userDialogs.HideLoading();
                                ReconnectingStopped = true;
                                _eventAggregator.GetEvent<ControllerAuthenticationTimeOutEvent>()
                                    .Publish(connectedController);
                                await _userDialogs.AlertAsync(AppResources.TimeExpired, AppResources.TimeExpiredTitle);
                                return;
                            }
                        }
                        catch (TimeoutException)
                        {
                            OnConnectionErrorDuringLoad(device);
                            throw;
                        }
                    }
                    else
                    {
                        // A mismatch also covers an unknown device, whose expected password is
                        // empty while the device returns one. The link is closed before the
                        // prompt. On Ok the controller is parked in the waiting field and
                        // reconnected, so the next connected event takes the reuse branch. The
                        // typed password is not saved here.
                        if (passwordFromDevice != password)
                        {
                            await _bluetoothService.DisconnectControllerAsync(connectedController.BleDevice);
                            _userDialogs.HideLoading();

                            var passwordResultType = await CheckIfUserHaveThePasswordAsync(connectedController, passwordFromDevice);

                            switch (passwordResultType)
                            {
                                case AuthenticationResult.Ok:
                                    _userDialogs.ShowLoading(AppResources.PleaseWait);
                                    break;
                                case AuthenticationResult.Interrupted:
                                    ClearFavoriteControllerId();
                                    _userDialogs.HideLoading();
                                    _eventAggregator
                                        .GetEvent<ControllerAuthenticationCancelledEvent>()
                                        .Publish(connectedController);
                                    return;
                            }

                            _authenticatedControllerWaitingToConnectBack = connectedController;
                            await _bluetoothService.ConnectControllerAsync(connectedController.BleDevice)
                                .ConfigureAwait(false);
                            return;
                        }
                    }

                    deviceSerialNumber = null;
                    knownControllerInfo = null;
                    password = null;
                    passwordFromDevice = null;
                }

                // Cleared on every accepted connection, so a stale waiting controller cannot match
                // a later event.
                _authenticatedControllerWaitingToConnectBack = null;

                ConnectedAndAuthenticatedControllers.Add(connectedController);

                _eventAggregator.GetEvent<GenericControllerConnectionStateEvent>().Publish(
                    new ControllerConnectionStateMessage(connectedController, ControllerState.Online, false));

                // A non-active request only starts notifications; ActiveController and the
                // favorite stay as they were.
                if (_controllerToConnectAsActive != connectedController.Id)
                {
                    await connectedController.StartNotificationsAsync();
                    _userDialogs.HideLoading();

                    return;
                }

                try
                {
                    // The startup reads run one after another on the link. A timeout in any of
                    // them resets state and rethrows to the outer catch.
                    connectedController.ControllerInfo.LastAccess = DateTime.Now;
                    await connectedController.LoadAndUpdateControllerInfoAtStartUpAsync();
                    await connectedController.LoadConfigurationParametersAtStartUpAsync();
                    await connectedController.LoadLiveDataAtStartupAsync();
                    await connectedController.ReadControllerScenesAsync();
                    await connectedController.StopPirTestAsync();
                }
                catch (TimeoutException ex)
                {
                    OnConnectionErrorDuringLoad(device);
                    Logger.Current.Exception("OnDeviceConnectedAsync", ex);
                    throw;
                }

                // A demo controller still active has its notifications stopped before the real one
                // replaces it.
                if (ActiveController?.BleDevice is ControllerMock)
                {
                    ActiveController.StopNotifications(true);
                }
                await connectedController.StartNotificationsAsync();

                ActiveController = connectedController;
                ReconnectingStopped = false;
                IsDisconnectedForSuspend = false;
                // Saved so that a later suspend and resume can offer to reconnect to this
                // controller.
                SaveFavoriteControllerId(ActiveController.Id);

                _userDialogs.HideLoading();

                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Publish(
                    new ControllerConnectionStateMessage(connectedController, ControllerState.Online, false));
            }
            catch (Exception ex)
            {                 
                // Any failure closes a still-open link. Devices classed as NonSyrovio also raise
                // ConnectionFailledNoName. The exception is logged and not rethrown, since the
                // method is async void.
                if (device.State == DeviceState.Connected)
                {
                    await _bluetoothService.DisconnectControllerAsync(device);
                }

                switch (DeviceUtils.GetControllerType(device))
                {
                    case ControllerType.NonSyrovio:
                        _eventAggregator.GetEvent<ConnectionFailledNoName>().Publish(device);
                        break;
                }

                Logger.Current.Exception("OnDeviceConnectedAsync", ex);


                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Awaits the task and records any exception as a warning tagged with the calling member's
        /// name; it never rethrows.
        /// </summary>
        protected async Task ExecuteTaskSafely(Func<Task> getTask, [global::System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "")
        {
            try
            {
                await getTask();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name, callerMemberName);
            }
        }

        /// <summary>
        /// Being async void, it returns to its caller before the alert is closed, so the caller's
        /// rethrow goes on at once. It clears the active request and the waiting controller but
        /// leaves a non-active request set.
        /// </summary>
        private async void OnConnectionErrorDuringLoad(IDevice device)
        {            

            _userDialogs.HideLoading();
            Logger.Current.Debug("StartingOnConnectionErrorDuringLoad");
            var controller = ConnectedAndAuthenticatedControllers.FirstOrDefault(c => (c.Id == device.Id));
            if (controller != null)
            {
                ConnectedAndAuthenticatedControllers.Remove(controller);
            }
            _authenticatedControllerWaitingToConnectBack = null;
            _controllerToConnectAsActive = Guid.Empty;
            _eventAggregator.GetEvent<ErrorDuringConnectionEvent>().Publish(device);
            ReconnectingStopped = true;
            await _userDialogs.AlertAsync(AppResources.ErrorReadingTheDataFromDevice);
        }

        public void SaveFavoriteControllerId(Guid favoriteControllerId)
        {
            // Stored as a Guid string, the form GetFavoriteControllerId parses.
            _settingsService.AddOrUpdateValue("FavoriteDeviceId", favoriteControllerId.ToString());
        }

        public void ClearFavoriteControllerId()
        {
            _settingsService.Remove("FavoriteDeviceId");
        }

        /// <summary>
        /// Prompts until the typed text equals the device password or the user cancels. Only Ok or
        /// Interrupted can come back. The first prompt shows the controller name; in the user app
        /// it shows UserName unless that is empty. Later prompts show the wrong-password text. The
        /// comparison is ordinal and case-sensitive: with a device password of 1234, typing 1235
        /// prompts again, and typing 1234 returns Ok.
        /// </summary>
        private async Task<AuthenticationResult> CheckIfUserHaveThePasswordAsync(
            IBleController connectedController,
            string passwordToMatch)
        {
            var passwordMatches = false;
            var firstTime = true;
            while (!passwordMatches)
            { 
                var promptMessage = firstTime 
                    ? (Syrovio.IsUserApp ? string.IsNullOrEmpty(connectedController.UserName)? connectedController.Name: connectedController.UserName : connectedController.Name)
                    : AppResources.WrongPasword;

                var passwordResult =
                    await _userDialogs.PromptAsync(
                        promptMessage,
                        Syrovio.IsAdminApp ? AppResources.DeviceAdminPassword : AppResources.UserPassword,
                        AppResources.Ok,
                        AppResources.Cancel,
                        Syrovio.IsAdminApp ? AppResources.DeviceAdminPasswordPlaceHolder : Resources.AppResources.DeviceUserPasswordPlaceHolder,
                        inputType: InputType.Password);

                if (!passwordResult.Ok)
                {
                    return AuthenticationResult.Interrupted;
                }

                passwordMatches = passwordToMatch.Equals(passwordResult.Text);
                firstTime = false;
            }

            return AuthenticationResult.Ok;
        }

        /// <summary>
        /// The user app always gets false without any read. The admin app loads live data first
        /// when fast read is supported, then reads OperationTimerPower, and the starting value of
        /// 120 is always overwritten. Anything above 120 counts as expired, so 121 gives true and
        /// 120 gives false. Errors are logged and rethrown, and the caller turns a TimeoutException
        /// into a connection error.
        /// </summary>
        [MethodTimerAspect]
        private async Task<bool> IsTimeOutExpiredAsync(IBleController connectedController)
        {
            var isExpired = false;
            int operationTimer;
            try
            {
                if (Syrovio.IsUserApp)
                {
                    return false;
                }
                else
                {
                    operationTimer = 120;
                }
                if (connectedController.IsSupportedFastRead())
                {
                    await connectedController.LoadLiveDataAtStartupAsync();
                }
                operationTimer = await
                    connectedController.LiveData.GetParameter(x => x.OperationTimerPower).GetAsync();

            }
            catch (Exception ex)
            {
                Logger.Current.Exception("IsTimeOutExpiredAsync", ex);
                throw;
            }

            isExpired = (operationTimer > 120);

            return isExpired;
        }

        /// <summary>
        /// Uses a fresh ParameterFactory on the raw device because no controller exists yet when
        /// the serial is needed.
        /// </summary>
        private async Task<string> GetDeviceSerialNumberAsync(IDevice device)
        {
            var parameterFactory = new ParameterFactory(device);

            return await parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber).GetAsync();
        }

        /// <summary>
        /// An active demo controller only stops notifications. An online one loses its favorite and
        /// is disconnected, and other states are simply replaced. The fake controller becomes
        /// active without joining ConnectedAndAuthenticatedControllers, then its notifications
        /// start and the Demo state is published. Errors are tracked, not thrown.
        /// </summary>
        public async void EnableDemoMode(ControllerType controllerType)
        {
            try
            {
                if (ActiveController != null)
                {
                    switch (ActiveController.State)
                    {
                        case ControllerState.Demo:
                            ActiveController.StopNotifications(true);
                            break;
                        case ControllerState.Online:
                            ClearFavoriteControllerId();
                            await DisconnectControllerAsync(ActiveController);
                            break;
                        default:
                            break;
                    }
                }
                ActiveController = _controllerFactory.CreateFakeController(controllerType);
               
                await ActiveController.StartNotificationsAsync();

                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>()
                    .Publish(
                        new ControllerConnectionStateMessage(ActiveController, ControllerState.Demo, false));
            }
            catch (Exception e)
            {
                Track.TrackError(e, this.GetType().Name);
            }
        }
    }
}
