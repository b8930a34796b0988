/*
 * Connects, identifies, authenticates and activates Bluetooth LE controllers, and disconnects them
 * again. The work is driven by events: the constructor subscribes to the aggregator's connected,
 * lost and error events and to the app-resume message. OnDeviceConnectedAsync then reads the
 * serial number, loads or creates the stored ControllerInfo and builds a controller through the
 * factory. It persists that controller, authenticates it with either the challenge-response
 * handshake or the legacy password comparison, and makes it the active controller. The shared
 * state is the active controller (backed by a cached null object), the set of connected and
 * authenticated controllers, the favorite id in app settings, and the suspend and reconnect flags.
 * Each disconnect path stops notifications, persists the last-access time, drops the controller
 * from the set and publishes offline-state events.
 */
using Acr.UserDialogs;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Syrovio.Bt.Core.ViewPresenter;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication
{
	/// <summary>
	/// Implements IBleControllerManager. Other parts of the app reach controllers through
	/// ActiveController and ConnectedAndAuthenticatedControllers, and they drive connections
	/// through the Connect and Disconnect methods.
	/// </summary>
	public class BleControllerManager : IBleControllerManager
	{
		private readonly IBluetoothService _bluetoothService;
		private readonly IUserDialogs _userDialogs;
		private readonly IAppSettingsService _appSettingsService;
		private readonly IKnownControllersDataStore _knownControllersDataStore;
		private readonly IBleControllerFactory _controllerFactory;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set by the IDevice overload of ConnectActiveControllerAsync just before the BLE connect
        /// starts. OnDeviceConnectedAsync subtracts it from its own start time to log how long the
        /// Bluetooth connection took. The Guid overload does not update it.
        /// </summary>
        public DateTime tStartConnection { get; set; }

        public IBleControllerFactory ControllerFactory
		{
			get { return _controllerFactory; }
		}

		/// <summary>
		/// Backing field that is null whenever no real or demo controller is active. Read it
		/// through ActiveController, which substitutes the null object.
		/// </summary>
		private IBleController _activeController;

		public IBleController ActiveController
		{
			// Never returns null: with no active controller, a NullBleController over a
			// NullBleDevice is created once, cached in _nullBleController and returned. Setting
			// ActiveController to null therefore makes later reads yield that placeholder, not
			// null.
			get { return _activeController ?? _nullBleController ?? (_nullBleController = new NullBleController(new NullBleDevice())); }
			private set
			{
				if (_activeController != value)
				{
					_activeController = value;
				}
			}
		}

        /// <summary>
        /// Lazily created placeholder that ActiveController reuses on every read while no
        /// controller is active.
        /// </summary>
        private IBleController _nullBleController;

		/// <summary>
		/// Holds the real controllers that passed authentication and parameter loading.
		/// SetActiveController adds to it, skipping demo controllers. DisconnectControllerAsync,
		/// OnDeviceLost, CloseConnection and OnConnectionErrorDuringLoad remove from it.
		/// DisconnectControllerAsync ignores any controller that is not in this set.
		/// </summary>
		public ICollection<IBleController> ConnectedAndAuthenticatedControllers { get; }

        public BleControllerManager(
            IBluetoothService bleService,
            IUserDialogs userDialogs,
            IAppSettingsService appSettingsService,
            IKnownControllersDataStore knownControllersDataStore,
            IBleControllerFactory controllerFactory,
            IEventAggregator eventAggregator)
        {
            _bluetoothService = bleService;
            _userDialogs = userDialogs;
            _appSettingsService = appSettingsService;
            _knownControllersDataStore = knownControllersDataStore;
            _controllerFactory = controllerFactory;
            _eventAggregator = eventAggregator;
            ConnectedAndAuthenticatedControllers = new HashSet<IBleController>();
            // Registers this instance for the app-resume message so that OnAppResumed can offer to
            // reconnect after the app was suspended.
            MessagingCenter.Subscribe<PlatformFormsApp>(this, "AppResumedMessage", OnAppResumed);

            // Each aggregator event is routed to its handler. The connected and lost handlers are
            // async void, so these subscriptions start the work without awaiting it.
            // OnDeviceConnectedAsync catches its own exceptions.
            _eventAggregator.GetEvent<ControllerConnectedEvent>().Subscribe(device => OnDeviceConnectedAsync(device));
            _eventAggregator.GetEvent<ControllerDisconnectedEvent>().Subscribe(device => OnDeviceDisconnected(device));
            _eventAggregator.GetEvent<ControllerLostEvent>().Subscribe(device => OnDeviceLost(device));
            _eventAggregator.GetEvent<ControllerConnectionErrorEvent>().Subscribe(deviceAttempts => OnControllerConnectionError(deviceAttempts));
        }

		/// <summary>
		/// Inserts or updates the ControllerInfo record. It is used after controller creation and
		/// whenever the last-access time is refreshed.
		/// </summary>
		public async Task UpdateControllerInfoInDataStoreAsync(ControllerInfo controllerInfo)
		{
			await _knownControllersDataStore.SaveOrUpdateAsync(controllerInfo);
		}

		/// <summary>
		/// Reads the favorite id kept as a string in app settings. For example, an empty string
		/// (which is what ClearFavoriteControllerId writes) gives null, and a stored Guid string is
		/// parsed back into a Guid. A non-empty value that is not a valid Guid makes Guid.Parse
		/// throw FormatException.
		/// </summary>
		public Guid? GetFavoriteControllerId()
		{
			var id = _appSettingsService.FavoriteDeviceId;
            
			return (!string.IsNullOrEmpty(id)) ? Guid.Parse(id) : (Guid?)null;
        }

		/// <summary>
		/// Handles the connected event end to end: identify the device, build the controller,
		/// authenticate it and activate it. Every failure ends in the outer catch, which
		/// disconnects the device if it is still connected, reports nameless devices and hides the
		/// loading dialog. An Authentication result of false does not throw; it simply skips
		/// activation.
		/// </summary>
		private async void OnDeviceConnectedAsync(IDevice device)
		{
            var methodTimerStopwatch = Stopwatch.StartNew();
            var t0 = DateTime.Now;
			_userDialogs.ShowLoading(AppResources.PleaseWait);

			IBleController connectedController = null;

			try
			{
				Logger.Current.Debug("StartingOnDeviceConnectedAsync");

                var serialNumber = string.Empty;

                try
                {
                    // The serial number is read directly from the device before any controller
                    // object exists. On a timeout, the user is alerted through
                    // OnConnectionErrorDuringLoad, and the exception is rethrown so that the outer
                    // catch disconnects the device.
                    serialNumber = await GetDeviceSerialNumberAsync(device);
                }
                catch (TimeoutException)
				{
					await OnConnectionErrorDuringLoad(device);
					throw;
				}

                // The stored record is looked up by the BLE device id. If none exists, a fresh
                // ControllerInfo is created below and seeded with the serial number that was just
                // read.
                var knownControllerByIdNumber = await _knownControllersDataStore.LoadControllerByIdNumberAsync(device.Id);

                var knownControllerBySerialNumber = await _knownControllersDataStore.LoadControllerBySerialNumberAsync(serialNumber);

                var knownController = knownControllerByIdNumber;

                if (knownController != null)
                {
                    if (knownController.Id != device.Id)
                    {
                        await _knownControllersDataStore.RemoveAsync(knownController);

                        knownController.Id = device.Id;

                        await _knownControllersDataStore.SaveOrUpdateAsync(knownController);
                    }
                }

                else
                {
                    // Fresh record for a device with no stored record. Its ParameterFactory is
                    // bound to this device, and it carries the serial number read above.
                    knownController = new ControllerInfo(new ParameterFactory(device)) { SerialNumber = serialNumber };
                }

                var timer0 = DateTime.Now;

                // The factory receives both the device and the stored or new info. The resulting
                // ControllerInfo is persisted immediately, so even a controller that then fails
                // authentication leaves a record in the store.
                connectedController = await _controllerFactory.CreateController(device, knownController);

                var timer1 = DateTime.Now;

				await UpdateControllerInfoInDataStoreAsync(connectedController.ControllerInfo);

				var timer2 = DateTime.Now;

				// Authentication handles its own failures: it closes the connection, publishes a
				// failure event, alerts the user and returns false. In that case nothing below
				// runs and the finally block hides the loading dialog.
				var authenticated = await Authentication(connectedController, device);

                if (authenticated)
                {

                    var timer3 = DateTime.Now;

                    // Loads startup parameters, makes this the active controller, adds it to the
                    // authenticated set, saves it as favorite and starts notifications. A timeout
                    // while loading parameters is rethrown and ends in the outer catch.
                    await SetActiveController(connectedController, device);

                    _userDialogs.HideLoading();

                    var timer4 = DateTime.Now;

                    // The forced firmware update is offered only in the admin app. Confirming
                    // marks the now-active controller as requesting an upgrade and publishes
                    // ForceUpdateEvent. Cancelling disconnects the controller again, and because
                    // SetActiveController has just reset IsDisconnectedForSuspend, that disconnect
                    // also clears the favorite id.
                    if (connectedController.IsAnUnstableFwToUpdate && Syrovio.IsAdminApp)
                    {
                        if (await _userDialogs.ConfirmAsync(AppResources.DialogFwMustBeUpdatedMessage,
                            AppResources.DialogFwMustBeUpdatedTitle, AppResources.Ok, AppResources.Cancel))
                        {
                            ActiveController.ForceUpgradeState = ForceUpgradeStates.Request;
                            
                            _eventAggregator.GetEvent<ForceUpdateEvent>().Publish();
                        }
                        else
                        {
                            await DisconnectControllerAsync(connectedController);
                        }
                    }

                    // Logs a timing breakdown of the connection: BLE connect (since
                    // tStartConnection), then loading known data, controller creation, persisting,
                    // authentication and activation. The timer variables exist only for this
                    // output.
                    System.Console.WriteLine(
                        $"Bt connection time {(t0 - tStartConnection):hh\\:mm\\:ss\\.fff} \n" +
                        $"2nd level Connection and create controller:    {(timer4 - t0):hh\\:mm\\:ss\\.fff} \n" +
                        $"  > 0. Load known data from memory {(timer0 - t0):hh\\:mm\\:ss\\.fff} \n" +
                        $"  > 1. Create BLE controller {(timer1 - timer0):hh\\:mm\\:ss\\.fff} \n" +
                        $"  > 2. Save controller data in DB {(timer2 - timer1):hh\\:mm\\:ss\\.fff} \n" +
                        $"  > 3. Authentication {(timer3 - timer2):hh\\:mm\\:ss\\.fff} \n" +
                        $"  > 4. SetActiveController {(timer4 - timer3):hh\\:mm\\:ss\\.fff} \n");

                }

            }
            catch (Exception)
			{
				// Shared failure path for timeouts, authentication failures and any other
				// exception. The device is disconnected only if it is still connected, since
				// CloseConnection may already have disconnected it.
				if (device.State == DeviceState.Connected)
				{
					await _bluetoothService.DisconnectControllerAsync(device);
				}

                // Devices whose controller type cannot be determined get a separate
                // ConnectionFailledNoName event carrying the raw device.
                if (DeviceUtils.GetControllerType(device) == ControllerTypes.Unknown)
                {
                    _eventAggregator.GetEvent<ConnectionFailledNoName>().Publish(device);
                }

                _userDialogs.HideLoading();
			}
			finally
			{
				_userDialogs.HideLoading();
                methodTimerStopwatch.Stop();
                // Looks up this method by reflection, by its name and IDevice parameter, to log
                // the elapsed milliseconds. Renaming the method or changing its parameter type
                // makes GetMethod return null.
                MethodTimeLogger.Log(typeof(BleControllerManager).GetMethod("OnDeviceConnectedAsync", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(IDevice) }, null), methodTimerStopwatch.ElapsedMilliseconds);
            }
		}

		private void OnDeviceDisconnected(IDevice bleDevice)
		{
        }

        /// <summary>
        /// Runs when the BLE layer reports a device lost. Only devices whose id matches a
        /// controller in the authenticated set are handled; any other device returns at once.
        /// </summary>
        private async void OnDeviceLost(IDevice bleDevice)
        {
            if (bleDevice == null)
                throw new ArgumentNullException(nameof(bleDevice));

            var lostController = ConnectedAndAuthenticatedControllers.FirstOrDefault(controller => controller.Id.Equals(bleDevice.Id));

            if (lostController == null)
            {
                return;
            }

            // The controller is removed first, and a generic offline event is published, before
            // the active-controller checks.
            ConnectedAndAuthenticatedControllers.Remove(lostController);

            _eventAggregator.GetEvent<GenericControllerConnectionStateEvent>().Publish(new ControllerConnectionStateMessage(lostController, ControllerState.Offline));

            // When the lost controller is the active one, the active-offline message is published
            // with an extra true flag before the active slot is cleared. Unlike
            // DisconnectControllerAsync, this path leaves the favorite id in place.
            if (ActiveController == lostController)
            {
                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Publish(new ControllerConnectionStateMessage(ActiveController, ControllerState.Offline, true));

                ActiveController = null;
            }

            lostController.StopNotifications();

            // Persists the current time as LastAccess on the lost controller's record.
            await UpdateTheConnectionTimeAndPersist(lostController);
        }

		private void OnControllerConnectionError(DeviceAttempts deviceAttempts)
		{

        }

        /// <summary>
        /// True only between DisconnectControllerForBackGroundAsync and the next
        /// SetActiveController. While it is set, DisconnectControllerAsync keeps the favorite id,
        /// and OnAppResumed may offer to reconnect.
        /// </summary>
        public bool IsDisconnectedForSuspend { get; private set; } = false;

        /// <summary>
        /// On resume, the reconnect screen is shown only when all three hold: the last disconnect
        /// was for suspension, a favorite id is stored, and the active controller (possibly the
        /// null placeholder) reports Offline. Any exception is tracked as an error, not thrown.
        /// </summary>
        private async void OnAppResumed(PlatformFormsApp app)
        {
            try
            {
                var favoriteId = GetFavoriteControllerId();

                if (IsDisconnectedForSuspend && favoriteId != null && ActiveController.State == ControllerState.Offline)
                {
                    // Short pause before showing the searching screen.
                    // DataContainer.OnConnectionMessage is then set so that the screen shows the
                    // reconnect text.
                    await Task.Delay(500);

                    DataContainer.OnConnectionMessage = AppResources.WaitingToReconnect;

                    // Opens SearchingControllerViewModel modally: the presentation bundle carries
                    // RequestType=Modal, and the request goes through the master-detail presenter.
                    MvxViewModelRequest request = new MvxViewModelRequest(typeof(SearchingControllerViewModel), new MvxBundle(), new MvxBundle(new Dictionary<string, string>() { { "RequestType", RequestType.Modal.ToString() } }));

                    await (ServiceUtils.GetService<MasterDetailViewPresenter>() as MvxViewPresenter).Show(request);
                }

            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(OnAppResumed));
            }

		}

		/// <summary>
		/// Starts a BLE connection with two attempts and records the start time for the timing log.
		/// The rest of the connection flow continues asynchronously in OnDeviceConnectedAsync when
		/// the connected event arrives.
		/// </summary>
		public Task ConnectActiveControllerAsync(IDevice bleDevice)
		{
			if (bleDevice == null)
				throw new ArgumentNullException(nameof(bleDevice));
            tStartConnection = DateTime.Now;
            return _bluetoothService.ConnectControllerAsync(bleDevice, attemptsNumber: 2);
		}

        /// <summary>
        /// Connects by device id and can be cancelled through the token. Guid.Empty is rejected
        /// with ArgumentNullException. This overload does not update tStartConnection.
        /// </summary>
        public async Task ConnectActiveControllerAsync(Guid deviceId, CancellationToken token)
        {
            if (deviceId == Guid.Empty)
                throw new ArgumentNullException(nameof(deviceId));

            await _bluetoothService.ConnectToDeviceByIdAsync(deviceId, token);
        }

        /// <summary>
        /// Sets the suspend flag before disconnecting, so that DisconnectControllerAsync keeps the
        /// favorite id and OnAppResumed can later offer to reconnect.
        /// </summary>
        public async Task DisconnectControllerForBackGroundAsync(IBleController controller)
        {
            IsDisconnectedForSuspend = true;
            await DisconnectControllerAsync(controller);
        }

        /// <summary>
        /// Disconnects a controller from the authenticated set; any controller outside the set is
        /// ignored without error. Notifications stop and LastAccess is persisted before the
        /// controller leaves the set and the offline events go out. The BLE link itself is closed
        /// last.
        /// </summary>
        public async Task DisconnectControllerAsync(IBleController controller)
		{
			if (controller == null)
				throw new ArgumentNullException(nameof(controller));

			if (!ConnectedAndAuthenticatedControllers.Contains(controller))
				return;

			controller.StopNotifications();

			await UpdateTheConnectionTimeAndPersist(controller);

			ConnectedAndAuthenticatedControllers.Remove(controller);

            _eventAggregator.GetEvent<GenericControllerConnectionStateEvent>().Publish(new ControllerConnectionStateMessage(controller, ControllerState.Offline));

            // Only the active controller clears the active slot and publishes an active-offline
            // event. Outside of suspension, the favorite id is also cleared, so that no reconnect
            // is attempted at startup.
            if (controller == ActiveController)
			{
				ActiveController = null;

                _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Publish(new ControllerConnectionStateMessage(controller, ControllerState.Offline));

                if (!IsDisconnectedForSuspend)
				{
					// not calling ClearFavoriteControllerId cause we want to reconnected after App.Suspend
					ClearFavoriteControllerId();
				}
			}

            await _bluetoothService.DisconnectControllerAsync(controller.BleDevice);
		}

		/// <summary>
		/// Stamps LastAccess with the current time and saves the whole ControllerInfo through the
		/// data store.
		/// </summary>
		private async Task UpdateTheConnectionTimeAndPersist(IBleController controller)
		{
			controller.ControllerInfo.LastAccess = DateTime.Now;
			await UpdateControllerInfoInDataStoreAsync(controller.ControllerInfo);
		}

		/// <summary>
		/// Set true by CloseConnection and OnConnectionErrorDuringLoad, and reset to false when
		/// SetActiveController activates a controller.
		/// </summary>
		public bool ReconnectingStopped { get; set; }

        #region Secure Connection Support

        /// <summary>
        /// One round of the challenge response with a string password. A random client nonce is
        /// hashed together with the user type, the controller's server nonce and the password. The
        /// package carrying the nonce and hash is sent, and a non-zero token in the reply means the
        /// controller accepted it. That token is stored per controller id so that
        /// SecurelyAuthenticate can present it next time.
        /// </summary>
        private async Task<bool> TrySecureConnectionWithPassword(IBleController connectedController, UserType userType, ulong scNonce, string password)
        {
            var cNonce = AuthenticationUtils.GetRandomBytes();

            var hash = AuthenticationUtils.GetHash(
                userType, 
                cNonce, 
                scNonce, 
                password);

            var sendChallengeResponsePackage = connectedController.ParameterFactory.CreateSendChallengeResponsePackage(userType, cNonce, hash);

            await sendChallengeResponsePackage.GetAsync(true);

            if (sendChallengeResponsePackage.Token != 0)
            {
                _appSettingsService.StoreToken(connectedController.ControllerInfo.Id, sendChallengeResponsePackage.Token);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same challenge-response round as the string overload, but with the password supplied as
        /// bytes. A token of zero returns false and stores nothing.
        /// </summary>
        private async Task<bool> TrySecureConnectionWithPassword(IBleController connectedController, UserType userType, ulong scNonce, byte[] password)
        {
            var cNonce = AuthenticationUtils.GetRandomBytes();

            var hash = AuthenticationUtils.GetHash(
                userType, 
                cNonce, 
                scNonce, 
                password);

            var sendChallengeResponsePackage = connectedController.ParameterFactory.CreateSendChallengeResponsePackage(userType, cNonce, hash);

            await sendChallengeResponsePackage.GetAsync(true);

            if (sendChallengeResponsePackage.Token != 0)
            {
                _appSettingsService.StoreToken(connectedController.ControllerInfo.Id, sendChallengeResponsePackage.Token);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the secure handshake for the given user type. It first presents the stored token,
        /// and the controller's answer selects the path. A timeout is reported as
        /// CommunicationFailed, and an unexpected answer as WrongAnswerFromController. Any other
        /// exception propagates to Authentication, whose catch turns it into false.
        /// </summary>
        private async Task<AuthenticationResult> SecurelyAuthenticate(IBleController connectedController, UserType userType)
        {
            try
            {
                var token = _appSettingsService.GetToken(connectedController.ControllerInfo.Id);

                var getChallengePackage = connectedController.ParameterFactory.CreateGetChallengePackage(userType, token);

                await getChallengePackage.GetAsync(true);

                switch (getChallengePackage.Answer)
                {
                    // The stored token was still valid. The refreshed token from the reply
                    // replaces it, and no password is exchanged.
                    case AnswerType.Authenticated:

                        _appSettingsService.StoreToken(connectedController.ControllerInfo.Id, getChallengePackage.Token);

                        return AuthenticationResult.AlreadyAuthenticated;
                    // The controller still uses its default password, so any password remembered
                    // for the app's role is wiped before the default is tried. Here the role is
                    // chosen by AppType.Config; elsewhere it is chosen by IsAdminApp.
                    case AnswerType.WaitingDefaultPassword:

                        if (Syrovio.AppType == AppType.Config)
                        {
                            connectedController.ControllerInfo.AdminPassword = string.Empty;
                        }
                        else
                        {
                            connectedController.ControllerInfo.UserPassword = string.Empty;
                        }

                        if (await TrySecureConnectionWithPassword(
                            connectedController, 
                            userType, 
                            getChallengePackage.ScNonce, 
                            AuthenticationUtils.DefaultPassword))
                            return AuthenticationResult.Authenticated;

                        return AuthenticationResult.DefaultPasswordNotAccepted;

                    // The first attempt uses the remembered password, passed through
                    // DeviceUtils.EncryptPwd, with the server nonce from the first challenge. If
                    // that fails, the favorite id is cleared and the loading dialog is hidden
                    // before the user is prompted.
                    case AnswerType.WaitingCustomPassword:

                        var knownPassword = Syrovio.AppType == AppType.Config
                            ? connectedController.ControllerInfo.AdminPassword
                            : connectedController.ControllerInfo.UserPassword;

                        if (await TrySecureConnectionWithPassword(
                            connectedController, 
                            userType, 
                            getChallengePackage.ScNonce, 
                            DeviceUtils.EncryptPwd(knownPassword)) // Authenticate with known password
                            )
                            return AuthenticationResult.Authenticated;

                        ClearFavoriteControllerId();

                        _userDialogs.HideLoading();

                        // Up to three prompts. The first shows the wrong-password text, and later
                        // ones show the controller name. Cancelling any prompt stops with
                        // AuthenticationInterruptedByUser, and three rejected entries give
                        // AuthenticationTentativesEnded.
                        for (var i = 0; i < 3; i++)
                        {
                            var message = i == 0
                                ? AppResources.WrongPassword
                                : connectedController.Name;

                            var result = await _userDialogs.PromptAsync(
                                    message,
                                    Syrovio.AppType == AppType.Config
                                        ? AppResources.DeviceAdminPassword
                                        : AppResources.DeviceUserPassword,
                                    AppResources.Ok,
                                    AppResources.Cancel,
                                    Syrovio.AppType == AppType.Config
                                        ? AppResources.DeviceAdminPasswordPlaceHolder
                                        : AppResources.DeviceUserPasswordPlaceHolder,
                                    inputType: InputType.Password);

                            if (!result.Ok)
                            {
                                return AuthenticationResult.AuthenticationInterruptedByUser;
                            }

                            // Each retry asks for a fresh challenge with token 0, so every hash is
                            // built over a new server nonce. If the answer is no longer
                            // WaitingCustomPassword, the entry is skipped and counts as a used
                            // attempt.
                            getChallengePackage = connectedController.ParameterFactory.CreateGetChallengePackage(userType, 0ul);

                            await getChallengePackage.GetAsync(true);

                            if (getChallengePackage.Answer == AnswerType.WaitingCustomPassword)
                            {
                                if (await TrySecureConnectionWithPassword(connectedController, userType, getChallengePackage.ScNonce, DeviceUtils.EncryptPwd(result.Text)))
                                {
                                    // On success the typed plaintext is remembered for the app's
                                    // role, so that the next connection can try it automatically.
                                    if (Syrovio.IsAdminApp)
                                        connectedController.ControllerInfo.AdminPassword = result.Text;
                                    else
                                        connectedController.ControllerInfo.UserPassword = result.Text;

                                    return AuthenticationResult.Authenticated;
                                }
                            }
                        }

                        return AuthenticationResult.AuthenticationTentativesEnded;
                    // A locked controller wipes the remembered password and is reported as
                    // SetupTimeWithoutPasswordExpired, which Authentication turns into the
                    // time-expired alert.
                    case AnswerType.ControllerLocked:

                        if (Syrovio.IsAdminApp)
                            connectedController.ControllerInfo.AdminPassword = string.Empty;
                        else
                            connectedController.ControllerInfo.UserPassword = string.Empty;

                        return AuthenticationResult.SetupTimeWithoutPasswordExpired;

                    case AnswerType.ChallengeRequestedForInvalidUser:

                        return AuthenticationResult.WrongAnswerFromController;
                    case AnswerType.ChallengeForAdminButNoPasswordSet:

                        return AuthenticationResult.WrongAnswerFromController;
                    default:

                        // An answer not listed above throws ArgumentOutOfRangeException. The catch
                        // below turns it into WrongAnswerFromController.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (TimeoutException ex)
            {
                System.Console.WriteLine(ex);
                return AuthenticationResult.CommunicationFailed;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                System.Console.WriteLine(ex);
                return AuthenticationResult.WrongAnswerFromController;
            }
        }

        #endregion

        #region AuthenticationBy Password

        /// <summary>
        /// Legacy authentication for controllers without the secure-connection feature. It reads
        /// the password parameter for the app's role and compares it with the remembered one. An
        /// empty controller password is accepted unless the admin setup time has expired. A
        /// mismatch falls back to prompting the user, and any exception becomes
        /// CommunicationFailed.
        /// </summary>
        private async Task<AuthenticationResult> Authenticate(IBleController connectedController)
        {
            var knownPassword = Syrovio.IsAdminApp ? connectedController.ControllerInfo.AdminPassword : connectedController.ControllerInfo.UserPassword;

            var pcParameter = Syrovio.IsAdminApp 
                ? connectedController.ControllerInfo.GetParameter(x => x.AdminPassword)
                : connectedController.ControllerInfo.GetParameter(x => x.UserPassword);

            try
            {
                var controllerPassword = (await pcParameter.GetAsync(false)).Item2;

                // no password on controller
                if (string.IsNullOrEmpty(controllerPassword))
                {
                    // No password is set on the controller. In the admin app, an operation timer
                    // above 120 rejects the connection; the user app always passes this check.
                    if (await IsTimeOutExpiredAsync(connectedController)) return AuthenticationResult.SetupTimeWithoutPasswordExpired;
                }
                else if (controllerPassword != knownPassword)
                {
                    ClearFavoriteControllerId();

                    _userDialogs.HideLoading();

                    if (await CheckIfUserHaveThePasswordAsync(connectedController, controllerPassword))
                    {
                        // The loading dialog is shown again because the connection flow continues
                        // after a successful prompt.
                        _userDialogs.ShowLoading(AppResources.PleaseWait);
                        return AuthenticationResult.Authenticated;
                    }

                    ClearFavoriteControllerId();

                    _userDialogs.HideLoading();

                    _eventAggregator.GetEvent<ControllerAuthenticationCancelledEvent>().Publish(connectedController);

                    return AuthenticationResult.AuthenticationInterruptedByUser;
                }
            }
            catch (TimeoutException exc)
            {
                Logger.Current.Exception("OnDeviceConnectedAsync", exc);
                return AuthenticationResult.CommunicationFailed;
            }
            catch (Exception exc)
            {
                Logger.Current.Exception("OnDeviceConnectedAsync", exc);
                return AuthenticationResult.CommunicationFailed;
            }
            // Reached when the passwords match, or when the controller has no password and the
            // timer check passed.
            return AuthenticationResult.Authenticated;
        }

        /// <summary>
        /// Awaits the supplied task and records any exception as a warning instead of throwing it.
        /// The caller's member name is filled in automatically for the tracking entry.
        /// </summary>
        protected async Task ExecuteTaskSafely(Func<Task> getTask, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "")
        {
            try
            {
                await getTask();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, callerMemberName);
            }
        }

		/// <summary>
		/// Handles a failure while reading from a newly connected device. It hides the dialog,
		/// drops any controller with the same id from the set, publishes ErrorDuringConnectionEvent
		/// and stops reconnecting. The user alert is awaited last, so the caller's rethrow happens
		/// only after the alert is dismissed. It does not disconnect the device itself.
		/// </summary>
		private async Task OnConnectionErrorDuringLoad(IDevice device)
		{
            _userDialogs.HideLoading();
			Logger.Current.Debug("StartingOnConnectionErrorDuringLoad");
            var connectedController = ConnectedAndAuthenticatedControllers.FirstOrDefault(c => c.Id == device.Id);

            if (connectedController != null)
            {
                ConnectedAndAuthenticatedControllers.Remove(connectedController);
            }

            _eventAggregator.GetEvent<ErrorDuringConnectionEvent>().Publish(device);

            ReconnectingStopped = true;
			await _userDialogs.AlertAsync(AppResources.ErrorReadingTheDataFromDevice);
		}

		/// <summary>
		/// Used by the failure paths of Authentication and SetActiveController. It disconnects the
		/// BLE device first, then hides the dialog, removes the matching controller from the set
		/// and stops reconnecting. It publishes no state event.
		/// </summary>
		private async Task CloseConnection(IDevice device)
		{
			await _bluetoothService.DisconnectControllerAsync(device);
            _userDialogs.HideLoading();
            Logger.Current.Debug("StartingCloseConnection");
            var connectedController = ConnectedAndAuthenticatedControllers.FirstOrDefault(c => c.Id == device.Id);

            if (connectedController != null)
            {
                ConnectedAndAuthenticatedControllers.Remove(connectedController);
            }

            ReconnectingStopped = true;
		}

		#endregion

		#region SaveFavoriteDeviceIdentifier

		/// <summary>
		/// The favorite is stored as a Guid string, and GetFavoriteControllerId parses it back.
		/// </summary>
		public void SaveFavoriteControllerId(Guid favoriteControllerId)
		{
			_appSettingsService.FavoriteDeviceId = favoriteControllerId.ToString();
		}

		/// <summary>
		/// Writing an empty string makes GetFavoriteControllerId return null.
		/// </summary>
		public void ClearFavoriteControllerId()
		{
			_appSettingsService.FavoriteDeviceId = string.Empty;
		}
        #endregion

		/// <summary>
		/// Prompts repeatedly until the entry matches the controller's password exactly
		/// (case-sensitive string equality), or until the user cancels, which returns false. There
		/// is no attempt limit. On a match, the controller's own password is remembered for the
		/// app's role.
		/// </summary>
		private async Task<bool> CheckIfUserHaveThePasswordAsync(IBleController connectedController,
			string passwordToMatch)
		{
			 var match = false;

			 var firstTime = true;
			
			 while (!match)
			 {
				// The first prompt names the controller. In the user app, UserName is preferred
				// and Name is the fallback when UserName is empty; the admin app uses Name. Every
				// later prompt shows the wrong-password text.
				var message = !firstTime ? AppResources.WrongPassword : (Syrovio.IsUserApp) ? string.IsNullOrEmpty(connectedController.UserName) ? connectedController.Name : connectedController.UserName : connectedController.Name;

				var result = await _userDialogs.PromptAsync(message, Syrovio.IsAdminApp ? AppResources.DeviceAdminPassword : AppResources.UserPassword, AppResources.Ok, AppResources.Cancel, Syrovio.IsAdminApp ? AppResources.DeviceAdminPasswordPlaceHolder : AppResources.DeviceUserPasswordPlaceHolder, inputType: InputType.Password);

				if (!result.Ok)
				 {
					 return false;
				 }

				match = passwordToMatch.Equals(result.Text);

				firstTime = false;
			 }

			if (Syrovio.IsAdminApp)
				connectedController.ControllerInfo.AdminPassword = passwordToMatch;
			else
                connectedController.ControllerInfo.UserPassword = passwordToMatch;

            return true;
		 }

        /// <summary>
        /// Outcome of either authentication path. Authentication maps each value to success, or to
        /// a specific event and alert followed by disconnection.
        /// </summary>
        private enum AuthenticationResult
        {
            Authenticated,
            AlreadyAuthenticated,
            AuthenticationInterruptedByUser,
            AuthenticationTentativesEnded,
            CommunicationFailed,
            WrongAnswerFromController,
            SetupTimeWithoutPasswordExpired,
            DefaultPasswordNotAccepted
        }

        /// <summary>
        /// Decides, in the admin app, whether the setup window without a password has passed. The
        /// user app always returns false. Otherwise OperationTimerPower is read, after a live-data
        /// preload on controllers that support fast reads. For example, 150 gives true (expired)
        /// and 120 gives false. Exceptions are logged and rethrown, so Authenticate reports
        /// CommunicationFailed.
        /// </summary>
        private async Task<bool> IsTimeOutExpiredAsync(IBleController connectedController)
		{
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
			{
				if (Syrovio.IsUserApp)
				{
					return false;
				}

				int time = 120;

				if (connectedController.IsFastReadSupported)
				{
					await connectedController.LoadLiveDataAtStartupAsync(false);
				}

				time = (await connectedController.LiveData.GetParameter(x => x.OperationTimerPower).GetAsync(false)).Item2;

                return time > 120;
            }
            catch (Exception exc)
            {
                Logger.Current.Exception("IsTimeOutExpiredAsync", exc);
                throw;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                // Reflection lookup by name and IBleController parameter, used for the timing log.
                // It has the same renaming constraint as the one in OnDeviceConnectedAsync.
                MethodTimeLogger.Log(typeof(BleControllerManager).GetMethod("IsTimeOutExpiredAsync", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(IBleController) }, null), methodTimerStopwatch.ElapsedMilliseconds);
            }
		}
		
		

        /// <summary>
        /// Reads the serial number straight from the raw device through a temporary
        /// ParameterFactory, because the controller object is built only after the stored record
        /// has been found.
        /// </summary>
        private async Task<string> GetDeviceSerialNumberAsync(IDevice device)
		{
            var parameterFactory = new ParameterFactory(device);
            var serialNumberPar = parameterFactory.CreateParameter<string>(ControllerInfoPropertyIds.SerialNumber);
            return (await serialNumberPar.GetAsync(false)).Item2;
		}

        /// <summary>
        /// Switches the app to a fake controller of the given type. A previous demo controller only
        /// has its notifications stopped. An online controller has its favorite cleared and is
        /// disconnected. Controllers in any other state are left alone. Errors are tracked, and the
        /// loading dialog is always hidden.
        /// </summary>
        public async void EnableDemoMode(ControllerTypes controllerType)
        {
            try
            {
                _userDialogs.ShowLoading();

                // If there is an active controller first we diable its notifications and then we disconnet it
                if (ActiveController != null)
                {
                    switch (ActiveController.State)
                    {
                        // If it was demo mode we only stop its notifications
                        case ControllerState.Demo:
                            ActiveController.StopNotifications(true);
                            break;

                        // If it was Online mode we disable its notifications, delete favorite controller (not to go back to it at startup) and disconnect it
                        case ControllerState.Online:
                            ClearFavoriteControllerId();
                            await DisconnectControllerAsync(ActiveController);
                            break;
                    }
                }

                var fakeController = _controllerFactory.CreateFakeController(controllerType);

                // The device argument is null, so a parameter-load timeout inside
                // SetActiveController skips CloseConnection. A demo controller is never added to
                // the authenticated set or saved as favorite.
                await SetActiveController(fakeController, null);
            }

            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, nameof(EnableDemoMode));
            }

            finally
            {
                _userDialogs.HideLoading();
            }
        }



        #region Controller connection

        /// <summary>
        /// Picks the secure handshake when the controller supports SecureConnection, and the legacy
        /// password check otherwise; the user type follows IsAdminApp. It returns true only for
        /// Authenticated and AlreadyAuthenticated. Every failure closes the connection, publishes a
        /// specific event, awaits an alert and throws. The catch below then disconnects the device
        /// if it is still connected and returns false.
        /// </summary>
        private async Task<bool> Authentication(IBleController connectedController, IDevice device)
        {
            try
            {
                AuthenticationResult authenticationResult;

                if (connectedController.IsSupportedByController(ControllerFeaturesType.SecureConnection))
                {
                    authenticationResult = await SecurelyAuthenticate(connectedController, Syrovio.IsAdminApp ? UserType.Admin : UserType.User);
                }
                else
                {
                    authenticationResult = await Authenticate(connectedController);
                }

                switch (authenticationResult)
                {
                    case AuthenticationResult.Authenticated:

                        // Only the in-memory LastAccess is updated here. It reaches the store on
                        // the next persist, for example on disconnect or loss.
                        connectedController.ControllerInfo.LastAccess = DateTime.Now;

                        return true;

                    case AuthenticationResult.AlreadyAuthenticated:

                        return true;

                    case AuthenticationResult.AuthenticationInterruptedByUser:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ControllerAuthenticationCancelledEvent>().Publish(connectedController);

                        await _userDialogs.AlertAsync(AppResources.AuthenticationCancelledByUser);

                        // The plain Exception only routes control to the catch at the end of this
                        // method, which returns false.
                        throw new Exception();

                    case AuthenticationResult.AuthenticationTentativesEnded:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ErrorAuthenticationtentativesExpiredEvent>().Publish(connectedController);

                        await _userDialogs.AlertAsync(AppResources.AuthenticationTentativesExpired);

                        throw new Exception();

                    case AuthenticationResult.CommunicationFailed:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ErrorDuringConnectionEvent>().Publish(connectedController.BleDevice);

                        await _userDialogs.AlertAsync(AppResources.ErrorReadingTheDataFromDevice);

                        throw new Exception();

                    case AuthenticationResult.WrongAnswerFromController:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ErrorDuringConnectionEvent>().Publish(connectedController.BleDevice);

                        await _userDialogs.AlertAsync(AppResources.ErrorReadingTheDataFromDevice);

                        throw new Exception();

                    case AuthenticationResult.SetupTimeWithoutPasswordExpired:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ControllerAuthenticationTimeOutEvent>().Publish(connectedController);

                        await _userDialogs.AlertAsync(AppResources.TimeExpired, AppResources.TimeExpiredTitle);

                        throw new Exception();

                    case AuthenticationResult.DefaultPasswordNotAccepted:

                        await CloseConnection(device);

                        _eventAggregator.GetEvent<ErrorDuringConnectionWrongDefaultPasswordEvent>().Publish(connectedController);

                        await _userDialogs.AlertAsync(AppResources.DefaultPasswordNotAccepted, AppResources.DefaultPasswordNotAcceptedTitle);

                        throw new Exception();

                    default:

                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Shared exit for every failure, including exceptions from the authentication
                // calls. Because CloseConnection has usually disconnected the device already, the
                // state check avoids a second disconnect.
                if (connectedController.BleDevice.State == DeviceState.Connected)
                {
                    await _bluetoothService.DisconnectControllerAsync(connectedController.BleDevice);
                }

                return false;
            }
        }

        /// <summary>
        /// Lightweight activation: it only sets the active controller and starts notifications. It
        /// does not load parameters, update the authenticated set, the favorite or the flags, or
        /// publish events.
        /// </summary>
        public async Task SetActiveController(IBleController connectedController)
        {
            ActiveController = connectedController;

            await connectedController.StartNotificationsAsync();
        }

        /// <summary>
        /// Full activation used after authentication and for demo mode. Startup parameters are
        /// loaded first. On a timeout, the connection is closed (when a device is given), an error
        /// is published, the user is alerted and the exception is rethrown. The controller becomes
        /// active only after loading succeeds.
        /// </summary>
        private async Task SetActiveController(IBleController connectedController, IDevice device)
        {
            try
            {
                await connectedController.LoadControllerParametersAtStartUpAsync();
            }
            catch (TimeoutException)
			{
                if (device != null)
                {
                    await CloseConnection(device);
                }

                _eventAggregator.GetEvent<ErrorDuringConnectionEvent>().Publish(connectedController.BleDevice);

                await _userDialogs.AlertAsync(AppResources.ErrorReadingTheDataFromDevice);

                throw;
			}

			ActiveController = connectedController;

            // Real controllers join the authenticated set and become the favorite for later
            // reconnects; demo controllers skip both.
            if (!ActiveController.IsDemoModeEnabled)
			{
                ConnectedAndAuthenticatedControllers.Add(ActiveController);

                SaveFavoriteControllerId(ActiveController.Id);
            } 

			// Activation clears both the stop-reconnecting and the suspend flags, so a later plain
			// disconnect clears the favorite again.
			ReconnectingStopped = false;

			IsDisconnectedForSuspend = false;

            // Notifications start before the state event is published. Subscribers then see Demo
            // or Online depending on IsDemoModeEnabled.
            await ActiveController.StartNotificationsAsync();

            var theEvent = _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>();

            if (ActiveController.IsDemoModeEnabled)
            {
                theEvent.Publish(new ControllerConnectionStateMessage(ActiveController, ControllerState.Demo));
            }
            else
            {
                theEvent.Publish(new ControllerConnectionStateMessage(ActiveController, ControllerState.Online));
            }
        }

#endregion

        /// <summary>
        /// Makes a direct secure connection with the given password, with null as the third
        /// argument, and returns the first element of the service's result. This path does not
        /// create a controller or touch the authenticated set, the active controller or the
        /// favorite.
        /// </summary>
        public async Task<bool> DirectControllerConnectionAsync(IDevice bleDevice, string pwd)
        {
            bool isAuthenticated = false;

            var result = await _bluetoothService.DirectSecureConnectionAsync(bleDevice,pwd,null);

            if (result.Item1)
            {
                isAuthenticated = true;
            }

            return result.Item1 && isAuthenticated;
        }

        /// <summary>
        /// Passes the direct disconnection through to the Bluetooth service and returns its result.
        /// Manager state is not updated.
        /// </summary>
        public async Task<bool> DirectControllerDisconnectionAsync(IDevice bleDevice)
        {
            return await _bluetoothService.DirectDisconnectionAsync(bleDevice);
        }
    }
}
