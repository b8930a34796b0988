/*
 * Represents one row of the controller list and carries the state the list view model sets:
 * connecting, busy, old, selected and connect-button enabled. The list supplies connect and
 * disconnect callbacks, and the toggle command invokes the one that matches IsConnected. Changes
 * to the connect, busy and blink state raise the UI properties that depend on them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.ViewModels.Items;
using LogBle = Syrovio.Bt.Core.Helpers.Logger;
using Syrovio.Bt.Core.Resources;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace Syrovio.Bt.Core.ViewModels.DiscoveryControllers
{
    public class ControllerViewModel : BaseControllerViewModel
    {
        /// <summary>
        /// These are supplied by the list view model and receive this row, so the list decides what
        /// connecting and disconnecting mean.
        /// </summary>
        private readonly Func<ControllerViewModel, Task> _connectActionAsync;
        private readonly Func<ControllerViewModel, Task> _disconnectActionAsync;
        private CancellationTokenSource _cancellationTokenSource;
        private bool _isConnectButtonEnabled;
        private bool _isSelected;

        /// <summary>
        /// Set by the list on a timed-out scan and cleared when the device is seen again or
        /// connected.
        /// </summary>
        public bool IsOld { get; set; }
        public bool IsInfoButtonVisible => Syrovio.IsAdminApp && IsConnected;

        public bool IsConnectButtonEnabled
        {
            get => _isConnectButtonEnabled;
            set
            {
                _isConnectButtonEnabled = value;
                RaisePropertyChanged(() => IsConnectButtonEnabled);
                // ToggleConnectionCommand is raised as well so that bindings fetch a new command
                // and its CanExecute is evaluated again.
                RaisePropertyChanged(() => ToggleConnectionCommand);
            }
        }

        public bool IsConnecting { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Deselection cancels any blinking.
                if (!value)
                {
                    CancelBlink();
                }
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public string ConnectText => !IsConnected ? AppResources.Connect : AppResources.Disconnect;
        public string BlinkingText => AppResources.StartBlinking;

        public ControllerViewModel(IDevice device, IBluetoothService bluetoothService, IKnownControllersDataStore knownControllersDataStore,
            IUserService userService, Func<ControllerViewModel, Task> connectActionAsync, Func<ControllerViewModel, Task> disconnectActionAsync)
            : base(device, bluetoothService, knownControllersDataStore, userService)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            _connectActionAsync = connectActionAsync;
            _disconnectActionAsync = disconnectActionAsync;

            IsOld = false;
            IsConnectButtonEnabled = true;
            // The initial connection flag comes from the device's state at construction time.
            IsConnected = device.State == DeviceState.Connected;
        }

        /// <summary>
        /// Each read creates a new Command. This is why busy and enabled changes raise this
        /// property, so bindings pick up the current CanExecute.
        /// </summary>
        public ICommand ToggleConnectionCommand => new Command(ToggleConnectionAsync, CanExecute);
        private bool CanExecute()
        {
            return !IsBusy && IsConnectButtonEnabled;
        }

        private void SetDeviceValues()
        {
            // A connected row keeps the name set by the list, which is taken from the active
            // controller, so only disconnected rows use the device's display name.
            if (!IsConnected)
            {
                Name = DeviceUtils.DisplayName(Device);
            }
        }

        protected override void UpdateConnectPropertyInUi()
        {
            base.UpdateConnectPropertyInUi();
            RaisePropertyChanged(() => ConnectText);
            RaisePropertyChanged(() => IsInfoButtonVisible);
        }

        protected override void UpdateBusyPropertyInUi()
        {
            base.UpdateBusyPropertyInUi();
            RaisePropertyChanged(() => ToggleConnectionCommand);
        }

        protected override void UpdateBlinkingPropertyInUi()
        {
            base.UpdateBlinkingPropertyInUi();
            RaisePropertyChanged(() => BlinkingText);
        }

        public async Task UpdateSignalAsync()
        {
            try
            {
                await BtService.UpdateDeviceRssiAsync(Device);
                SetDeviceValues();
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers that do not await this method see no
                // failure.
                LogBle.Current.Exception("UpdateSignalAsync", e);
            }
        }

        private async void ToggleConnectionAsync()
        {
            // Set before the await, so CanExecute is false while the action runs. This method does
            // not clear IsBusy; the list view model does that on authentication, timeout,
            // cancellation or disconnection.
            IsBusy = true;
            try
            {
                if (IsConnected)
                {
                    await _disconnectActionAsync.Invoke(this);
                }
                else
                {
                    await _connectActionAsync.Invoke(this);
                }
            }
            catch (Exception e)
            {
                LogBle.Current.Exception("ToggleConnectionAsync", e);
            }
        }



    }
}
