/*
 * Lets the user pick a discovered ZigBee controller, confirm its admin password and join it to the
 * network whose PAN ID and channel come in the view parameter. Start subscribes to discovery,
 * connection and scan events and fills the list from known controllers. ViewAppeared starts a
 * repeating low-power scan cycle and a countdown that closes the view when it elapses. Each scan
 * end ages out stale entries and starts the next scan while ShouldScan is set. Joining connects
 * the selected device, and the connection-state handler then writes the join request and polls for
 * its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Syrovio.Bt.Core.ViewModels.Items;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class AddControllerToNetworkViewModel : ConnectionBaseViewModel
    {
        private readonly IParameterFactory _parameterFactory;
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private ControllerViewModel _selectedController;
        /// <summary>
        /// Created anew for each blink in BlinkAsync; its token lets the 5-second blink wait end
        /// early, and it is disposed when BlinkAsync finishes.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;
        /// <summary>
        /// Remaining countdown as mm:ss text, written by CountDownTicker and read through
        /// CountDown.
        /// </summary>
        private string? _countDown;
        private ICommand? _checkForControllerPasswordCommand;
        /// <summary>
        /// Join request built for the device that just connected; the poll loop and the result
        /// switch both read this same parameter object.
        /// </summary>
        private JoinNetwork? _joinNetwork;
        /// <summary>
        /// Guards StartCountDown, so repeated ViewAppeared calls start only one countdown.
        /// </summary>
        private bool _countDownStarted;

        public AddControllerToNetworkViewModel(IBluetoothService bleService,
            IKnownControllersDataStore knownControllersDataStore, 
            IParameterFactory parameterFactory)
        {
            Title = AppResources.SelectController;
            _bluetoothService = bleService;
            _knownControllersDataStore = knownControllersDataStore;
            _parameterFactory = parameterFactory;
            // Pause in milliseconds between the end of one scan and the start of the next, used in
            // OnScanningForControllersEnded.
            ScanningPeriod = 5000;
        }

        /// <summary>
        /// Discovered controllers shown in the list; ControllerDiscovered keeps them unique by
        /// device Id.
        /// </summary>
        public IList<ZigBeeControllerViewModel> Controllers { get; } = new ObservableCollectionEx<ZigBeeControllerViewModel>();

        public int ScanningPeriod { get; set; }

        public ControllerViewModel? ConnectedItem { get; set; }

        /// <summary>
        /// Set true when the view appears and false on Close; the scan-end handler checks it before
        /// and after its pause, so no new scan starts once the view closes.
        /// </summary>
        public bool ShouldScan { get; set; }

        public bool IsScanning => _bluetoothService.IsScanning;

        /// <summary>
        /// Set by the password check: true after the controller accepts a password, false when the
        /// prompt is cancelled.
        /// </summary>
        public bool IsSelectionAllowed { get; set; }

        /// <summary>
        /// Keeps the IsSelected flags in step: the previous item is cleared and the new one is
        /// marked, so assigning null only deselects.
        /// </summary>
        public ControllerViewModel SelectedController
        {
            get => _selectedController;
            set
            {
                if (_selectedController != null ) _selectedController.IsSelected = false;

                _selectedController = value;

                if (_selectedController != null) _selectedController.IsSelected = true;
            }
        }

        public string? CountDown => _countDown;

        public override void Start()
        {
            base.Start();

            // Discoveries feed the list, connection state continues a pending join, and scan start
            // and end refresh IsScanning and schedule the next scan.
            EventAggregator.Subscribe<ControllerDiscoveredEvent, ControllerDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<GenericControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnGenericControllerConnectionStateChanged);
            EventAggregator.Subscribe<BleScanStartedEvent>(OnScanningForControllersStarted);
            EventAggregator.Subscribe<BleScanEndedEvent, ScanningForControllersEndedMessage>(OnScanningForControllersEnded);

            try
            {
                //refresh connected item
                if (ActiveController != null)
                {
                    // The active controller is shown separately as ConnectedItem and is left out
                    // of the discovered list built below.
                    ConnectedItem = new ControllerViewModel(ActiveController.BleDevice, _bluetoothService,
                        _knownControllersDataStore, UserService, ConnectDeviceAsync, DisconnectDeviceAsync);

                    TryUpdateConnectedItemName();
                }

                var knownController = _bluetoothService.GetKnownControllers().ToList();
                foreach (var device in knownController)
                {

                    // A known device is added only if its controller type is recognized and it
                    // isn't the connected one; a device of type Unknown is skipped.
                    var isController = DeviceUtils.GetControllerType(device);
                    if (isController != ControllerTypes.Unknown &&
                        (ConnectedItem == null || ConnectedItem.Device.Id != device.Id))
                    {
                        ControllerDiscovered(device, isController);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while filling the list is logged, and the view keeps the entries added
                // so far.
                Logger.Current.Exception(nameof(Start), e);
            }
        }



        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // Scans for 10 s in low-power mode; setting ShouldScan then lets each scan end start
            // the next one.
            await _bluetoothService.StartScanningForControllersAsync(ScanMode.LowPower, (int) TimeSpan.FromSeconds(10).TotalMilliseconds);

            ShouldScan = true;

            StartCountDown();
        }

        public override async Task<bool> Close()
        {
            // ShouldScan is cleared first so the scan-end handler won't start another scan after
            // the stop below.
            ShouldScan = false;
            await _bluetoothService.StopScanningForControllersAsync();
            return await base.Close();
        }

        public ICommand CheckForControllerPasswordCommand =>
            _checkForControllerPasswordCommand ??= new Command(CheckForDevicePassword);

        /// <summary>
        /// Prompts for the admin password until the controller accepts one or the user cancels.
        /// Each attempt opens a secure connection with the typed text, takes the accepted flag from
        /// the returned tuple and disconnects again, so no connection stays open between attempts.
        /// </summary>
        private async void CheckForDevicePassword()
        {
            var devicePwdAccepted = false;
            var isFirstTime = true;
            var message = string.Empty;

            while (!devicePwdAccepted)
            {
                // The first prompt shows the device's name; every later prompt shows the
                // wrong-password text.
                message = isFirstTime
                    ? string.IsNullOrEmpty(SelectedController.Name)
                        ? DeviceUtils.DisplayName(SelectedController.Device)
                        : SelectedController.Device.Name
                    : AppResources.WrongPassword;

                //PROMPT DIALOG HERE
                var result = await UserDialogs.PromptAsync(message, AppResources.DeviceAdminPassword, AppResources.Ok, AppResources.Cancel,
                    AppResources.DeviceAdminPasswordPlaceHolder, InputType.Password);

                //CANCEL
                if (!result.Ok)
                {
                    // Cancelling blocks selection; a later accepted password sets it back to true.
                    IsSelectionAllowed = false;
                    await RaisePropertyChanged(nameof(IsSelectionAllowed));
                    return;
                }

                // the controller itself checks the password
                (devicePwdAccepted, _) = await _bluetoothService.DirectSecureConnectionAsync(SelectedController.Device, result.Text);
                await _bluetoothService.DirectDisconnectionAsync(SelectedController.Device);
                isFirstTime = false;
            }

            IsSelectionAllowed = true;
            await RaisePropertyChanged(nameof(IsSelectionAllowed));
        }

        private void ControllerDiscovered(IDevice device,ControllerTypes controllerType)
        {
            //look in current list
            if (Controllers.SingleOrDefault(d => d.Device?.Id == device.Id) == null)
            {
                AddDeviceToList(new ZigBeeControllerViewModel(device, _bluetoothService, _knownControllersDataStore,
                    UserService, ConnectDeviceAsync, DisconnectDeviceAsync, JoinNetworkActionAsync, BlinkLampsAsync));
            }
        }



        private async Task BlinkLampsAsync(ZigBeeControllerViewModel zigBeeControllerViewModel)
        {
            await BlinkAsync(zigBeeControllerViewModel.Device);
        }
        public IDevice? DeviceInConnection { get; set; }

        /// <summary>
        /// Marks the view busy and records the device being connected; the join continues in
        /// OnGenericControllerConnectionStateChanged once that device's connection state is
        /// reported.
        /// </summary>
        private async Task JoinNetworkActionAsync(ZigBeeControllerViewModel zigBeeControllerViewModel)
        {
            IsBusy = true;
            DeviceInConnection = _selectedController.Device;
            await _bluetoothService.ConnectControllerAsync(_selectedController.Device);
        }

        protected async void OnGenericControllerConnectionStateChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            // Only the message for the device recorded by JoinNetworkActionAsync is handled.
            // DeviceInConnection is cleared at once, so later state messages for the same device
            // can't run the join a second time.
            if (DeviceInConnection != null && DeviceInConnection.Id == controllerConnectionStateMessage.BleController.Id)
            {
                DeviceInConnection = null;
                try
                {
                    // Parameters are built on the BLE device from the message, so the join request
                    // goes to the connection just reported.
                    var parameterFactory = new ParameterFactory(controllerConnectionStateMessage.BleController.BleDevice);
                    _joinNetwork = parameterFactory.CreateJoinNetwork(ViewParameter.PANID, ViewParameter.ChannelId);

                    await _joinNetwork.SetAsync();

                    // After the join request is written, the code waits 10 s and then polls up to
                    // 10 times, 1 s apart, so a result has about 20 s plus the read times to
                    // appear.
                    await Task.Delay(10000);

                    for (var i = 0; i < 10; i++)
                    {
                        await _joinNetwork.GetAsync(forceUpdate: true);
                        // Any result other than NotJoined ends polling early; if all 10 reads
                        // return NotJoined, the time-expired error is shown.
                        if (_joinNetwork.Result != JoiningNetworkNodeResult.NotJoined)
                        { 
                            //result found exit loop, everyhing else waiting for result is set
                            break;
                        }
                        await Task.Delay(1000);
                    }

                    switch (_joinNetwork.Result)
                    {
                        case JoiningNetworkNodeResult.NotJoined:
                            //Report network not joined
                            await UserDialogs.ShowErrorDialogAsync(AppResources.TimeExpiredForJoinNetwork);
                            break;
                        case JoiningNetworkNodeResult.Joined:
                            await UserDialogs.ShowSuccessDialogAsync(AppResources.DeviceJoinedToNetwork);
                            // Tells the opener the join succeeded before this view closes.
                            ViewParameter.OnClose?.Invoke(true);
                            await Close();
                            break;
                        case JoiningNetworkNodeResult.Error:
                            await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringJoiningTheNetwork);
                            break;
                        default:
                            // An unexpected result value throws here, and the catch below logs it.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception e)
                {
                    Logger.Current.Exception(nameof(OnGenericControllerConnectionStateChanged), e);
                }

                // Runs after a result or a logged failure, so the busy state is cleared for the
                // handled device in every case.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Starts blinking the device, keeps it blinking for 5 s, then stops it. A call while
        /// IsBlinking is set returns without starting another blink. IsBusy is true only around the
        /// start and stop calls, and the finally block disposes the token source and clears both
        /// flags.
        /// </summary>
        private async Task BlinkAsync(IDevice device)
        {
            try
            {
                //block if currently busy
                if (IsBlinking) return;
                //cancel toke if showing again
                _cancellationTokenSource = new CancellationTokenSource();
                //first started, than re enable if action not started...
                IsBusy = true;
                await _bluetoothService.StartBlinkDeviceAsync(device);

                IsBusy = false;
                IsBlinking = true;

                try
                {
                    await Task.Delay(5000, _cancellationTokenSource.Token);
                }
                catch (TaskCanceledException e)
                {
                    // A cancelled wait is logged, and the code then goes on to stop the blink.
                    Logger.Current.Exception(nameof(BlinkAsync), e);
                }

                IsBlinking = false;
                IsBusy = true;
                await _bluetoothService.StopBlinkDeviceAsync(device);
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(BlinkAsync));
                // On any failure the error is tracked and the device is disconnected.
                await _bluetoothService.DisconnectControllerAsync(device);
            }
            finally
            {
                _cancellationTokenSource?.Dispose();
                IsBusy = false;
                IsBlinking = false;
            }
        }

        public bool IsBlinking { get; set; }


        /// <summary>
        /// Typed view of the navigation parameter passed by the opener.
        /// </summary>
        public Parameter ViewParameter => (Parameter) ClassParameter;


        /// <summary>
        /// Navigation input: the target network's PAN ID and channel for the join request, and a
        /// callback invoked with true after a successful join.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ushort PANID { get; set; }

            public byte ChannelId { get; set; }

            public Action<bool> OnClose { get; set; }
        }


        private void OnDeviceDiscovered(ControllerDiscoveredMessage message)
        {
            ControllerDiscovered(message.Device, message.ControllerType);
        }


        private async Task DisconnectDeviceAsync(ControllerViewModel controllerViewModel)
        {

        }

        private async Task ConnectDeviceAsync(ControllerViewModel controllerViewModel)
        {
        }

        private void OnScanningForControllersStarted()
        {
            RaisePropertyChanged(nameof(IsScanning));
        }

        private async void OnScanningForControllersEnded(ScanningForControllersEndedMessage message)
        {
            await RaisePropertyChanged(nameof(IsScanning));
            //remove devices, where rssi could not be updated since some minutes
            if (message.IsTriggeredByTimeout)
            {
                // Ageing takes two timeout-ended scans. The first marks an idle entry old, and the
                // second removes it if it is still old and not connected. Blinking or busy entries
                // aren't marked, so they survive that round.
                var deviceToRemove = new List<ZigBeeControllerViewModel>();

                foreach (var deviceViewModel in Controllers)
                    if (deviceViewModel.IsOld && !deviceViewModel.IsConnected)
                        deviceToRemove.Add(deviceViewModel);
                    else
                        //next update round first set to old
                        if (!deviceViewModel.IsBlinking && !deviceViewModel.IsBusy)
                            deviceViewModel.IsOld = true;

                foreach (var deviceViewModel in deviceToRemove)
                {
                    //checked if showing again
                    Controllers.Remove(deviceViewModel);
                    await RaisePropertyChanged(nameof(HasControllers));

                }
            }

            //wait some time before scanning again
            if (!ShouldScan) return;

            // ShouldScan is checked before and after this pause, so closing the view during the
            // wait prevents the next scan; with the default ScanningPeriod of 5000 ms, a scan
            // restarts 5 s after the previous one ends.
            await Task.Delay(ScanningPeriod);

            if (ShouldScan)
                await _bluetoothService.StartScanningForControllersAsync(ScanMode.LowPower, (int) TimeSpan.FromSeconds(10).TotalMilliseconds);
        }

        

        public bool HasControllers => Controllers?.Count > 0;

 

        private void AddDeviceToList(ZigBeeControllerViewModel deviceViewModel)
        {
            // When the item isn't in the list, IndexOf returns -1 and the item is appended at
            // Count; with 3 entries it goes to index 3.
            var indexOfElement = Controllers.IndexOf(deviceViewModel);
            var nextIndex = indexOfElement < 0 ? Controllers.Count : indexOfElement;
            //insert or move element at correct position
            Controllers.Insert(nextIndex, deviceViewModel);
            RaisePropertyChanged(nameof(HasControllers));
        }


        /// <summary>
        /// Puts the name stored in CurrentControllerInfo on ConnectedItem; an empty stored name
        /// keeps the device's own name.
        /// </summary>
        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                var overriddenName = CurrentControllerInfo.Name;
                if (!string.IsNullOrEmpty(overriddenName))
                    ConnectedItem.Name = overriddenName;
            }
        }

        /// <summary>
        /// Starts the countdown only once per view model; each tick updates the mm:ss text, and
        /// when the countdown elapses the view closes.
        /// </summary>
        private async void StartCountDown()
        {
            if (_countDownStarted)
                return;
            _countDownStarted = true;

            var finishTime = DateTime.Now;
            finishTime = finishTime.AddMinutes(3);
            var countDown = new CountDown(TimeSpan.FromTicks(finishTime.Ticks), CountDownTicker, CountDownElapsed);
            await countDown.Start();
        }

        private void CountDownElapsed()
        {
            Close();
        }

        private void CountDownTicker(TimeSpan restTime)
        {
            // Formats the remaining time as two-digit minutes and seconds; 2 min 5 s gives 02:05.
            _countDown = $"{restTime.Minutes:00}:{restTime.Seconds:00}";
            RaisePropertyChanged(nameof(CountDown));
        }
    }
}
