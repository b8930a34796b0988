/*
 * Wraps one Bluetooth LE device for a list view and turns its state into bindable values: a
 * display name, a four-step signal level derived from RSSI, a connection status and button texts.
 * Connecting and disconnecting are handed to the two callbacks given at construction, while
 * blinking and RSSI refresh go through the Bluetooth service. IsBusy, IsBlinking and IsConnected
 * together decide Status and whether the two commands may run, so each of their setters re-raises
 * the properties that depend on them. Deselecting the item through IsSelected cuts a running blink
 * short.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Resources;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ControllerViewModel : Prism.Mvvm.BindableBase
    {
        #region priv

        private readonly IBluetoothService _bluetoothService;
        private readonly IBleControllerManager _controllerManager;
        /// <summary>
        /// Callbacks supplied by the owner. ToggleConnectionAsync picks one based on IsConnected
        /// and passes this instance, so the owner does the actual connect or disconnect and updates
        /// this view model's state.
        /// </summary>
        private readonly Func<ControllerViewModel, Task> _connectActionAsync;
        private readonly Func<ControllerViewModel, Task> _diconnectActionAsync;
        /// <summary>
        /// Created anew by each BlinkAsync run and disposed in its finally block. CancelBlink
        /// signals it to end the blink delay early.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private Controllersignal _signalStrength;

        #endregion priv

        public enum Controllersignal
        {
            Level1 = 1,
            Level2 = 2,
            Level3 = 3,
            Level4 = 4,
        }

        /// <summary>
        /// Throws ArgumentNullException for a null device, but stores the callbacks and service
        /// without checks. Assigning Controller runs SetDeviceValues before _isConnected is read
        /// from the device state. At that moment IsConnected still reads false, so the display name
        /// is always taken from the device here.
        /// </summary>
        public ControllerViewModel(IDevice controller, IBluetoothService bluetoothService, Func<ControllerViewModel, Task> connectActionAsync, Func<ControllerViewModel, Task> diconnectActionAsync)
        {
            if (controller == null)
            {
                throw new ArgumentNullException(nameof(controller));
            }
            _connectActionAsync = connectActionAsync;
            _diconnectActionAsync = diconnectActionAsync;
            IsOld = false;
            IsConnectButtonEnabled = true;
            _bluetoothService = bluetoothService;
            // Resolved from the MvvmCross IoC container rather than passed in through the
            // constructor.
            _controllerManager = Mvx.Resolve<IBleControllerManager>();
            Controller = controller;
            Type = DeviceUtils.GetControllerType(controller);
            _isConnected = controller.State == Plugin.BLE.Abstractions.DeviceState.Connected;
        }

        private IDevice _controller;
        #region members

        private bool _isConnectButtonEnabled;
        private bool _isBlinking;
        private bool _isBusy;
        private bool _isConnected;
        private bool _isSelected;
        private string _name;
        #endregion members

        #region properties

        public string Name
        {
            get
            {
                // A non-empty UserName takes precedence over the stored device name, so setting
                // Name has no visible effect while UserName is set.
                return !string.IsNullOrEmpty(UserName) ? UserName : _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string UserName { get; set; }

        public bool IsOld { get; set; }

        public IDevice Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // Each assignment recomputes the name, the signal level and the derived
                // properties. Replacing the device object is how a refresh reaches the bindings.
                _controller = value;
                SetDeviceValues();
                RaisePropertyChanged();
            }
        }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;
                RaisePropertyChanged();
                // ConnectText, Status and IsInfoButtonVisible are computed from IsConnected and
                // have no notifications of their own, so they are raised here.
                RaisePropertyChanged(nameof(ConnectText));
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(IsInfoButtonVisible));
            }
        }

        public bool IsInfoButtonVisible => Syrovio.IsAdminApp && IsConnected;

        public bool IsConnectButtonEnabled
        {
            get
            {
                return _isConnectButtonEnabled;
            }
            set
            {
                _isConnectButtonEnabled = value;
                RaisePropertyChanged();
                // The command property returns a new Command on every read. Raising it makes
                // bindings fetch a fresh instance whose CanExecute is checked against the current
                // flags.
                RaisePropertyChanged(nameof(ToggleConnectionCommand));
            }
        }

        public bool IsConnecting { get; set; }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ToggleConnectionCommand));
                RaisePropertyChanged(nameof(BlinkingCommand));
                RaisePropertyChanged(nameof(Status));
            }
        }

        public bool IsBlinking
        {
            get
            {
                return _isBlinking;
            }
            private set
            {
                _isBlinking = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BlinkingText));
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(BlinkingCommand));
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                if (!value)
                {
                    // Deselection stops a running blink early. BlinkAsync then goes on to stop the
                    // device blink and reset its flags.
                    CancelBlink();
                }
                RaisePropertyChanged();
            }
        }

        public bool IsProgrammed => DeviceUtils.IsProgrammed(Controller);

        public bool IsInNetwork => DeviceUtils.IsInNetwork(Controller);

        /// <summary>
        /// Checks are ordered by precedence. Busy is reported as Connecting even while blinking or
        /// connected, and blinking wins over the connection state.
        /// </summary>
        public BleControllerStatus Status
        {
            get
            {
                if (IsBusy)
                {
                    return BleControllerStatus.Connecting;
                }

                if (IsBlinking)
                {
                    return BleControllerStatus.Blinking;
                }

                if (!IsConnected)
                {
                    return BleControllerStatus.Disconnected;
                }

                return BleControllerStatus.Connected;
            }
        }

        public string ConnectText
        {
            get
            {
                if (!IsConnected)
                {
                    return AppResources.Connect;
                }
                return AppResources.Disconnect;
            }
        }

        public string NetworkName { get; set; }

        public string BlinkingText => AppResources.StartBlinking;

        public Controllersignal SignalStrength
        {
            get
            {
                return _signalStrength;
            }
            set
            {
                _signalStrength = value;
                RaisePropertyChanged();
            }
        }

        public ControllerType Type { get; set; }

        public ICommand ToggleConnectionCommand => new Command(ToggleConnectionAsync, CanExecute);

        public ICommand BlinkingCommand => new Command(BlinkAsync, CanBlink);

        public string DeviceNetworkDescription
        {
            get
            {
                if (!IsInNetwork)
                {
                    return AppResources.DeviceFreeForNetworkConnection;
                }

                return AppResources.DeviceConnectedToNetwork + " '" + NetworkName + "'";
            }
        }

        public int RawSignalStrength => Controller.Rssi;

        #endregion properties

        private bool CanBlink()
        {
            return !IsBusy && !IsBlinking;
        }

        private void SetDeviceValues()
        {
            // Once the device is connected the name is left as it is, so an RSSI refresh does not
            // overwrite it.
            if (!IsConnected)
            {
                Name = DeviceUtils.DisplayName(_controller);
            }

            SignalStrength = ConvertRssiToControllersignal(Controller.Rssi);
            RaisePropertyChanged(nameof(RawSignalStrength));
            RaisePropertyChanged(nameof(IsProgrammed));
        }

        /// <summary>
        /// The ranges include both ends and overlap at their boundaries, so the first matching
        /// check wins: -85 gives Level1, -60 gives Level2, -50 gives Level3 and -70 gives Level2.
        /// Values above 0 or below -1000 match no range and fall back to Level1.
        /// </summary>
        private static Controllersignal ConvertRssiToControllersignal(int receivedSignalStrength)
        {
            if (IsBetween(receivedSignalStrength, -1000, -85))
            {
                return Controllersignal.Level1;
            }
            if (IsBetween(receivedSignalStrength, -85, -60))
            {
                return Controllersignal.Level2;
            }
            if (IsBetween(receivedSignalStrength, -60, -50))
            {
                return Controllersignal.Level3;
            }
            if (IsBetween(receivedSignalStrength, -50, 0))
            {
                return Controllersignal.Level4;
            }

            return Controllersignal.Level1;
        }

        private static bool IsBetween<T>(T item, T start, T end)
        {
            return Comparer<T>.Default.Compare(item, start) >= 0 && Comparer<T>.Default.Compare(item, end) <= 0;
        }

        /// <summary>
        /// Asks the service to refresh the device RSSI, then recomputes the derived values from the
        /// same device object. Any failure is logged and swallowed, leaving the previous values in
        /// place.
        /// </summary>
        public async Task UpdateSignalAsync()
        {
            try
            {
                await _bluetoothService.UpdateDeviceRssiAsync(_controller);
                SetDeviceValues();
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(UpdateSignalAsync), e);
            }
        }

        #region commands

        private bool CanExecute()
        {
            return !IsBusy && IsConnectButtonEnabled;
        }

        /// <summary>
        /// Declared async void because it serves as a command handler, so exceptions are caught and
        /// logged here; no caller could observe them. IsBusy is set first so that CanExecute blocks
        /// a second tap while the callback runs.
        /// </summary>
        private async void ToggleConnectionAsync()
        {
            IsBusy = true;
            try
            {
                if (IsConnected)
                {
                    await _diconnectActionAsync(this);
                    return;
                }

                await _connectActionAsync(this);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(ToggleConnectionAsync), e);
            }
        }

        /// <summary>
        /// Runs one blink cycle. IsBusy is set while the start request is sent, IsBlinking for up
        /// to 5000 ms, then IsBusy again while the stop request is sent.
        /// </summary>
        private async void BlinkAsync()
        {
            try
            {
                if (IsBlinking)
                {
                    return;
                }

                _cancellationTokenSource = new CancellationTokenSource();
                IsBusy = true;
                await _bluetoothService.StartBlinkDeviceAsync(Controller);
                IsBusy = false;
                IsBlinking = true;
                try
                {
                    // A cancellation from CancelBlink ends the wait early. The exception is only
                    // logged, so the stop request below still runs.
                    await Task.Delay(5000, _cancellationTokenSource.Token);
                }
                catch (TaskCanceledException e)
                {
                    Logger.Current.Exception(nameof(BlinkAsync), e);
                }

                IsBlinking = false;
                IsBusy = true;
                await _bluetoothService.StopBlinkDeviceAsync(Controller);
            }
            catch (Exception e)
            {
                // Any failure while starting or stopping the blink is logged, and the device is
                // then disconnected.
                Logger.Current.Exception(nameof(BlinkAsync), e);
                await _bluetoothService.DisconnectControllerAsync(Controller);
            }
            finally
            {
                _cancellationTokenSource?.Dispose();
                // Both flags are cleared on every exit, so Status and the commands return to their
                // idle state.
                IsBusy = false;
                IsBlinking = false;
            }
        }

        #endregion commands

        private void CancelBlink()
        {
            // Cancel is called only while IsBlinking is true. That is the window between the start
            // request and the end of the delay, when the current token source exists and has not
            // yet been disposed.
            if (IsBlinking)
            {
                _cancellationTokenSource.Cancel();
            }
        }
    }
}
