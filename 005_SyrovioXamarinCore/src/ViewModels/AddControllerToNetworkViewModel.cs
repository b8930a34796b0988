/*
 * Lets the user pick a nearby controller and join it to a network. The PAN ID and channel for that
 * network come from the caller's Parameter. Start seeds the list from known controllers and
 * subscribes to discovery, scanning and connection events. Resumed starts repeated scanning and a
 * one-time countdown that closes the view when it elapses. Joining is split across two steps:
 * JoinNetworkActionAsync only requests a connection, and the join is sent from the
 * connection-state handler once that device reports Connected. ShouldScan, DeviceInConnection and
 * IsBusy are shared between these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Messages.Bluetooth;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class AddControllerToNetworkViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IParameterFactory _parameterFactory;
        private readonly IBluetoothService _bluetoothService;
        /// <summary>
        /// Backing field for SelectedController; the setter keeps IsSelected true only on this
        /// entry.
        /// </summary>
        private ControllerViewModel _selectedController;
        private CancellationTokenSource _cancellationTokenSource;
        private string _countDown;
        private ICommand _checkForControllerPasswordCommand;
        /// <summary>
        /// Held after a join write so the polling loop can read its Result repeatedly.
        /// </summary>
        private JoinNetwork _joinNetwork;
        /// <summary>
        /// Guards StartCountDown so repeated Resumed calls start only one countdown per view model.
        /// </summary>
        private bool _countDownStarted;

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            /// <summary>
            /// Network identifier written to the controller together with ChannelId when it joins.
            /// </summary>
            public ushort PANID { get; set;}

            public byte ChannelId { get; set;}

            /// <summary>
            /// Invoked with true after a successful join, just before the view closes itself.
            /// </summary>
            public Action<bool> OnClose {
                get;
                set;
            }
        }

        /// <summary>
        /// Discovered controllers bound by the view; entries are added on discovery and pruned
        /// after timed-out scans.
        /// </summary>
        public IList<ZigBeeControllerViewModel> Controllers { get; } = new ObservableCollectionEx<ZigBeeControllerViewModel>();

        public AddControllerToNetworkViewModel(IBluetoothService bleService, IUserDialogs userDialogs, IParameterFactory parameterFactory)
        {
            Title = AppResources.SelectController;
            _bluetoothService = bleService;
            _userDialogs = userDialogs;
            _parameterFactory = parameterFactory;
            // Delay in milliseconds between the end of one scan and the start of the next.
            ScanningPeriod = 5000;
        }

        public int ScanningPeriod { get; set; }

        public ControllerViewModel ConnectedItem { get; set; }

        /// <summary>
        /// Cleared by Close so that the rescan scheduled in OnScanningForControllersEnded does not
        /// restart scanning after the view is gone.
        /// </summary>
        public bool ShouldScan { get; set; }

        /// <summary>
        /// Read straight from the service; the scan started and ended handlers raise change
        /// notifications for it.
        /// </summary>
        public bool IsScanning => _bluetoothService.IsScanning;

        public bool IsSelectionAllowed { get; set; }

        public ControllerViewModel SelectedController
        {
            get => _selectedController;
            set
            {
                if (_selectedController != null)
                    _selectedController.IsSelected = false;

                _selectedController = value;

                if (_selectedController != null)
                    _selectedController.IsSelected = true;
            }
        }

        public string CountDown => _countDown;

        /// <summary>
        /// Subscribes before seeding the list, so devices discovered during seeding also go through
        /// ControllerDiscovered, which ignores duplicate Ids. Failures while seeding are only
        /// logged, and the view still opens.
        /// </summary>
        public override void Start()
        {
            base.Start();

            EventAggregator.Subscribe<ControllerDiscoveredEvent,ControllerDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<ScanningForControllersEndedEvent, ScanningForControllersEndedMessage>(OnScanningForControllersEnded);
            EventAggregator.Subscribe<GenericControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnGenericControllerConnectionStateChanged);
            EventAggregator.Subscribe<ScanningForControllersStartedEvent>(OnScanningForControllersStarted);

            try
            {
                if (ActiveController != null)
                {
                    ConnectedItem = new ControllerViewModel(ActiveController.BleDevice, _bluetoothService, ConnectDeviceAsync, DisconnectDeviceAsync);
                    TryUpdateConnectedItemName();
                }

                IEnumerable<IDevice> devices = _bluetoothService.GetKnownControllers();
                foreach (var device in devices)
                {
                    var controllerType = DeviceUtils.GetControllerType(device);
                    // Skips devices of unknown type and the currently connected controller, which
                    // is shown separately as ConnectedItem.
                    if (controllerType != ControllerType.Unknown && (ConnectedItem == null || ConnectedItem.Controller.Id != device.Id))
                    {
                        ControllerDiscovered(device, controllerType);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(Start), e);
            }
        }

        public override void Resumed()
        {
            base.Resumed();

            // The scan is started without awaiting it; the ended handler keeps rescanning while
            // ShouldScan is true.
            _bluetoothService.StartScanningForControllersAsync();
            ShouldScan = true;

            StartCountDown();
        }

        public override void Close()
        {
            // Cleared before scanning stops so that the ended event raised by stopping does not
            // schedule another scan.
            ShouldScan = false;
            _bluetoothService.StopScanningForControllersAsync();
            base.Close();
        }
        
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public ICommand CheckForControllerPasswordCommand =>
            _checkForControllerPasswordCommand ?? (_checkForControllerPasswordCommand = new Command(CheckForDevicePassword));

        /// <summary>
        /// Prompts in a loop until the entered text matches the expected password. The first prompt
        /// is titled with the controller's name, or with its display name when the name is empty;
        /// later prompts show the wrong-password text. Cancelling clears IsSelectionAllowed and
        /// ends the loop; a match sets it. Both paths raise a change notification.
        /// </summary>
        private async void CheckForDevicePassword()
        {
            bool success = false;
            bool firstTime = true;

            string selectedDevicePwd = "1234";
            
            while (!success)
            {
                string title = firstTime ? string.IsNullOrEmpty(SelectedController.Name) ? DeviceUtils.DisplayName(SelectedController.Controller) : SelectedController.Controller.Name : AppResources.WrongPasword;

                PromptResult result = await _userDialogs.PromptAsync(
                    title,
                    title: AppResources.DeviceAdminPassword,
                    okText: AppResources.Ok,
                    cancelText: AppResources.Cancel,
                    placeholder: AppResources.DeviceAdminPasswordPlaceHolder,
                    inputType: InputType.Password);

                if (!result.Ok)
                {
                    IsSelectionAllowed = false;
                    RaisePropertyChanged("IsSelectionAllowed");
                    return;
                }

                success = selectedDevicePwd.Equals(result.Text);
                firstTime = false;
            }

            IsSelectionAllowed = true;
            RaisePropertyChanged("IsSelectionAllowed");
        }
        
        private void ControllerDiscovered(IDevice device, ControllerType controllerType)
        {
           // SingleOrDefault throws if two entries share the Id; the list stays unique because new
           // entries are only added when no match exists.
           var checkForExistingViewModel = Controllers.SingleOrDefault(d => d.Controller?.Id == device.Id);

           if (checkForExistingViewModel == null)
           {
                AddDeviceToList(new ZigBeeControllerViewModel(device, _bluetoothService, ConnectDeviceAsync, DisconnectDeviceAsync, JoinNetworkActionAsync, BlickLampsAsync));
           }
        }

        private async Task BlickLampsAsync(ZigBeeControllerViewModel zigBeeControllerViewModel)
        {
            await BlinkAsync(zigBeeControllerViewModel.Controller);
        }

        public IDevice DeviceInConnection { get; set; }

        /// <summary>
        /// Only marks the view busy, remembers the selected controller and requests a connection.
        /// The join itself runs in OnGenericControllerConnectionStateChanged, which also resets
        /// IsBusy.
        /// </summary>
        private async Task JoinNetworkActionAsync(ZigBeeControllerViewModel zigBeeControllerViewModel)
        {
            IsBusy = true;
            DeviceInConnection = _selectedController.Controller;
            await _bluetoothService.ConnectControllerAsync(_selectedController.Controller);
        }

        /// <summary>
        /// Acts only on the Connected state of the device recorded by JoinNetworkActionAsync.
        /// </summary>
        protected async void OnGenericControllerConnectionStateChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            if (DeviceInConnection != null && DeviceInConnection.Id == controllerConnectionStateMessage.BleController.Id
                && controllerConnectionStateMessage.BleController.BleDevice.State == DeviceState.Connected)
            {
                // Cleared first so that further connection messages for the same device do not
                // start a second join.
                DeviceInConnection = null;
                try
                {
                    ParameterFactory parameterFactory = new ParameterFactory(controllerConnectionStateMessage.BleController.BleDevice);
                    _joinNetwork = parameterFactory.CreateJoinNetwork(ViewParameter.PANID, ViewParameter.ChannelId);
                    await _joinNetwork.SetAsync();
                    // Waits 10 s for the controller to try joining before the first status read.
                    await Task.Delay(10000);

                    // Each pass reads the status without the cached value and stops at the first
                    // result other than NotJoined. Otherwise it waits 1 s, so polling adds at most
                    // about 10 s after the initial wait.
                    for (int i = 0; i < 10; i++) // try 10 times and wait 1 second for response
                    {
                        await _joinNetwork.GetAsync(true);
                        if(_joinNetwork.Result != JoiningNetworkNodeResult.NotJoined) break; 
                        await Task.Delay(1000);
                    }
                    switch (_joinNetwork.Result)
                    {
                        case JoiningNetworkNodeResult.NotJoined:
                            await _userDialogs.ShowErrorDialogAsync(AppResources.TimeExpiredForJoinNetwork, 2000);
                            break;
                        case JoiningNetworkNodeResult.Joined:
                            await _userDialogs.ShowSuccessDialogAsync(AppResources.DeviceJoinedToNetwork, 4000);

                            // Reports success to the caller before closing; the other outcomes
                            // only show an error and leave the view open.
                            ViewParameter.OnClose?.Invoke(true);
                            Close();
                            break;
                        case JoiningNetworkNodeResult.Error:
                            await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringJoiningTheNetwork, 2000);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception e)
                {
                    Logger.Current.Exception(nameof(OnGenericControllerConnectionStateChanged), e);
                }

                // Reached on every outcome, including logged exceptions, so the busy state set
                // when joining began is always released.
                IsBusy = false;
            }
        }

        /// <summary>
        /// A call while a blink is already running returns at once. Otherwise the device blinks for
        /// 5 s, the blink is stopped and the device is disconnected. IsBusy is set only around each
        /// Bluetooth call.
        /// </summary>
        private async Task BlinkAsync(IDevice device)
        {
            if (IsBlinking)
                return;

            // A fresh token source per blink; cancelling it ends the 5 s wait early, and the stop
            // and disconnect steps still run.
            _cancellationTokenSource = new CancellationTokenSource();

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
                Logger.Current.Exception(nameof(BlinkAsync), e);
            }
            IsBlinking = false;

            IsBusy = true;
            await _bluetoothService.StopBlinkDeviceAsync(device);
            IsBusy = false;

            try
            {
                // Disconnect failures are tracked rather than thrown, since the blink has already
                // been stopped.
                await _bluetoothService.DisconnectControllerAsync(device);
            }
            catch (Exception e)
            {
                Track.TrackError(e);
            }
        }

        public bool IsBlinking { get; set; }

        /// <summary>
        /// Casts the base parameter; this is only valid when the view is opened with this class's
        /// Parameter.
        /// </summary>
        public Parameter ViewParameter => (Parameter)ClassParameter;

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
            RaisePropertyChanged("IsScanning");
        }

        /// <summary>
        /// When a scan ends by timeout, entries age in two steps. An entry not yet old is marked
        /// old unless it is blinking or busy; an entry already old is removed unless connected. So
        /// an entry marked in one timed-out scan and still old at the next is dropped.
        /// </summary>
        private async void OnScanningForControllersEnded(ScanningForControllersEndedMessage message)
        {
            RaisePropertyChanged("IsScanning");

            if (message.IsTriggeredByTimeout)
            {
                // Removals are collected first because Controllers cannot be changed while it is
                // being enumerated.
                var remove = new List<ZigBeeControllerViewModel>();
                foreach (var controller in Controllers)
                {
                    if (controller.IsOld && !controller.IsConnected)
                    {
                        remove.Add(controller);
                    }
                    else if (!controller.IsBlinking && !controller.IsBusy)
                    {
                        controller.IsOld = true;
                    }
                }

                foreach (var toRemove in remove)
                {
                    Controllers.Remove(toRemove);
                    RaisePropertyChanged("HasControllers");
                }
            }
            
            if (!ShouldScan) return;

            // Waits ScanningPeriod (5000 ms by default) between scans.
            await Task.Delay(ScanningPeriod);

            // Checked again because Close may have run during the delay.
            if (ShouldScan)
                await _bluetoothService.StartScanningForControllersAsync();
        }

        /// <summary>
        /// False both when the list is empty and when Controllers is null.
        /// </summary>
        public bool HasControllers => Controllers?.Count > 0;
        
        private void AddDeviceToList(ZigBeeControllerViewModel deviceViewModel)
        {
            // A view model not already in the list gives -1 and is appended at the end. If an
            // equal entry is found, the new one is inserted at that entry's position.
            var index = Controllers.IndexOf(deviceViewModel);
            var addAtIndex = index < 0 ? Controllers.Count : index;
            Controllers.Insert(addAtIndex, deviceViewModel);
            RaisePropertyChanged("HasControllers");
        }


        private void TryUpdateConnectedItemName()
        {
            if (ConnectedItem != null)
            {
                // The connected item keeps its device name unless the current controller info
                // supplies a non-empty one.
                string name = CurrentControllerInfo.Name;
                if (!string.IsNullOrEmpty(name))
                    ConnectedItem.Name = name;
            }
        }
        
        private async void StartCountDown()
        {
            if (_countDownStarted)
                return;
            _countDownStarted = true;

            var dateTime = DateTime.Now;
            dateTime = dateTime.AddMinutes(3);
            CountDown countDown = new CountDown(TimeSpan.FromTicks(dateTime.Ticks), CountDownTicker, CountDownElapsed);

            await countDown.Start();
        }

        /// <summary>
        /// Closes the view when the countdown runs out, which also stops scanning.
        /// </summary>
        private void CountDownElapsed()
        {
            Close();
        }

        private void CountDownTicker(TimeSpan restTime)
        {
            // Formats minutes and seconds with two digits each; for example, 2 min 5 s left
            // becomes "02:05".
            _countDown = $"{restTime.Minutes:00}:{restTime.Seconds:00}";
            RaisePropertyChanged("CountDown");
        }
        
    }
}
