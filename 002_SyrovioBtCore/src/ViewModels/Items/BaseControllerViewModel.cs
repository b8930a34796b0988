/*
 * A Prism bindable view model for one Bluetooth LE controller in a device list. Setting the device
 * derives the display name, controller type and signal data. Advertising updates fill in the
 * firmware, access-time, flag and hash values through SetExtendedParameter. The Busy, Blinking and
 * Connected flags feed one computed Status, and each flag setter raises change notifications for
 * the properties that depend on it. BlinkAsync drives an identify blink that CancelBlink can end
 * early, and CanBlink gates the blink command while a connect or blink is running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Utils;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Prism.Mvvm;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    public class BaseControllerViewModel : BindableBase
    {
        private readonly IBluetoothService _bluetoothService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private readonly IUserService _userService;

        private readonly Func<ControllerViewModel, Task> _connectActionAsync;
        private readonly Func<ControllerViewModel, Task> _disconnectActionAsync;

        private CancellationTokenSource _cancellationTokenSource;

        private bool _isConnected;
        private bool _isBlinking;
        private bool _isBusy;

        private IDevice _device;
        private string _name;

        private ushort _integrityHash;

        public BaseControllerViewModel(IDevice device, IBluetoothService bluetoothService, IKnownControllersDataStore knownControllersDataStore, IUserService userService)
        {
            // Only the constructor rejects a null device. The Device setter accepts any value.
            Device = device ?? throw new ArgumentNullException(nameof(device));
            _bluetoothService = bluetoothService;
            _knownControllersDataStore = knownControllersDataStore;
            _userService = userService;
        }

        public IBluetoothService BtService => _bluetoothService;
        public IKnownControllersDataStore KnownControllersDataStore => _knownControllersDataStore;
        public IUserService UserService => _userService;

        /// <summary>
        /// Assigning a device re-derives Name and ControllerType from it and refreshes the
        /// RSSI-based properties before notifying.
        /// </summary>
        public IDevice Device
        {
            get { return _device; }
            set
            {
                _device = value;
                UpdateControllerValue();
                RaisePropertyChanged();
            }
        }
        public virtual bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                UpdateBusyPropertyInUi();
            }
        }
        public bool IsBlinking
        {
            get => _isBlinking;
            private set
            {
                _isBlinking = value;
                UpdateBlinkingPropertyInUi();
            }
        }

        /// <summary>
        /// The flags are checked in priority order. Busy wins over Blinking, so a blink that is
        /// still waiting for the identify call reports Connecting, and Connected is reported only
        /// when no other flag is set.
        /// </summary>
        public BleControllerStatus Status =>
            IsBusy
                ? BleControllerStatus.Connecting
                : IsBlinking
                    ? BleControllerStatus.Blinking
                    : !IsConnected ? BleControllerStatus.Disconnected : BleControllerStatus.Connected;

        /// <summary>
        /// This value is set from outside and is separate from IsDeviceConnected, which reads the
        /// live BLE state of the device.
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                UpdateConnectPropertyInUi();
            }
        }
        public bool IsDeviceConnected => Device.State == Plugin.BLE.Abstractions.DeviceState.Connected;

        /// <summary>
        /// Each read builds a new Command. The busy and blinking setters raise a change for this
        /// property so that bindings fetch a fresh command and CanBlink is evaluated again.
        /// </summary>
        public ICommand BlinkingCommand => new Command(BlinkAsync, CanBlink);

        public ControllerTypes ControllerType { get; set; }

        public string Name
        {
            // A non-empty CustomName hides the name derived from the device. The CustomName setter
            // raises no change, so callers notify Name themselves, as UpdateCustomNameAsync does.
            get { return string.IsNullOrEmpty(CustomName) ? _name : CustomName; }
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string CustomName { get; set; }

        public string Description => Utils.Utils.ConvertControllerTypeToName(ControllerType);


        public int ReceivedSignalStrengthIndication => Device.Rssi;
        public string DevRssiText => $"{ReceivedSignalStrengthIndication}{AppResources.UmRssi}";

        public SignalLevels SignalLevel => ConvertRssiToSignalLevels(ReceivedSignalStrengthIndication);
        public bool IsDataCollectionCompleted => IsPasswordDataCollectionCompleted && IsFwDataCollectionCompleted;

        protected bool IsPasswordDataCollectionCompleted => HasParameters;
        protected bool IsFwDataCollectionCompleted => IsFwVersionAvailable && IsBtFwVersionAvailable;
        /// <summary>
        /// Controllers with the new advertising format count as complete only after
        /// SetExtendedParameter has run. Older ones need HasReadDatadFromController to be set from
        /// outside.
        /// </summary>
        protected bool HasParameters => IsNewAdvertisingVersion && HasExtendedParameter ||
                                        !IsNewAdvertisingVersion && HasReadDatadFromController;
        public bool IsKnownPasswordChecked { get; set; }

        protected bool IsExtendedDataVisible => Syrovio.IsAdminApp && UserService.IsGod;

        protected bool HasExtendedParameter { get; private set; }
        public bool HasReadDatadFromController { get; set; }

        public string DescriptionExtended
        {
            get
            {
                // The bracketed detail is added only in the admin app for a god user, and only
                // once extended parameters have arrived. Otherwise this returns the plain
                // Description.
                return Description + (IsExtendedDataVisible && HasExtendedParameter
                           ? $" [ Fw.{FwVersion}" +
                             $"-{BtFwVersion}" +
                             $", Rssi {ReceivedSignalStrengthIndication}dBm (Lv{(int)SignalLevel})" +
                             $", Free Access Time {RemainingFreeAccessTime}" +
                             $", Flag ({new AdvertisingStatesOfController(StatusFlag)})" +
                             $", Conf.Integrity Hash {IntegrityHashHexValue}" +
                             " ]"
                           : "");
            }
        }

        public byte StatusFlag { get; private set; }

        /// <summary>
        /// The hash is printed as four lowercase, zero-padded hex digits, so 171 is shown as
        /// 0x00ab.
        /// </summary>
        public string IntegrityHashHexValue => $"0x{_integrityHash:x4}";

        public bool IsNewAdvertisingVersion => DeviceUtils.GetAdvertisingVersion(Device.Name) == DeviceUtils.AdvTypeVers.New;

        public Version FwVersion { get; set; }
        public Version BtFwVersion { get; set; }
        public byte RemainingFreeAccessTime { get; set; }
        public AdminPasswordTypes AdminPwdType { get; set; }

        public Version AvailableFwVersion { get; set; }
        public Version AvailableBtFwVersion { get; set; }

        public bool KnownController { get; set; }
        public string KnownAdminPassword { get; set; }

        protected bool IsAdminPwdChecked { get; set; }

        public bool IsFwVersionAvailable => FwVersion != null && AvailableFwVersion != null;
        public bool IsBtFwVersionAvailable => BtFwVersion != null && AvailableBtFwVersion != null;
        /// <summary>
        /// An update is reported only when both versions are known and the available version is
        /// greater than the installed version after ToVersion(4).
        /// </summary>
        public bool IsNewFwVersionAvailable => IsFwVersionAvailable && AvailableFwVersion > FwVersion.ToVersion(4);
        public bool IsNewBtFwVersionAvailable => IsBtFwVersionAvailable && AvailableBtFwVersion > BtFwVersion.ToVersion(4);
        /// <summary>
        /// Both zero and any value above 120 count as expired. For example, 121 is expired and 120
        /// is not.
        /// </summary>
        public bool IsFreeTimeExpired => RemainingFreeAccessTime == 0 || RemainingFreeAccessTime > 120;

        public bool IsFwVersionVisible => IsFwVersionAvailable;

        public bool IsBtFwVersionVisible => UserService.IsGod && IsBtFwVersionAvailable;

        /// <summary>
        /// This runs only in the user app. It looks up the stored controller by Device.Id and
        /// leaves CustomName unchanged when no record is found.
        /// </summary>
        public async Task UpdateCustomNameAsync()
        {
            if (Syrovio.IsUserApp)
            {
                var controller = await KnownControllersDataStore.LoadControllerByIdNumberAsync(Device.Id);
                if (controller != null)
                {
                    CustomName = controller.UserName;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }
        /// <summary>
        /// Sequence: Busy is set during the identify call. On success the state switches to
        /// Blinking for up to 10 seconds, and then the blink is stopped. The finally block always
        /// disposes the token source and clears both flags.
        /// </summary>
        public virtual async void BlinkAsync()
        {
            try
            {
                if (IsBlinking) return;
                _cancellationTokenSource = new CancellationTokenSource();
                IsBusy = true;
                // When the identify call returns false, execution goes straight to the finally
                // block, so nothing is blinked or disconnected.
                if (await BtService.DirectIdentifyAsync(Device, IdentifyParameters.ControllerLedAndLuminaire))
                {
                    IsBusy = false;
                    IsBlinking = true;
                    try
                    {
                        // A full 10-second wait ends with a direct disconnection. If CancelBlink
                        // fires first, the delay throws TaskCanceledException, the disconnection
                        // is skipped, and the blink is still stopped below.
                        await Task.Delay(10000, _cancellationTokenSource.Token);
                        await BtService.DirectDisconnectionAsync(Device);
                    }
                    catch (TaskCanceledException e)
                    {
                        Logger.Current.Exception("BlinkAsync", e);
                    }
                    await BtService.StopBlinkDeviceAsync(Device);
                    IsBlinking = false;
                    // Busy is raised again here and cleared by the finally block immediately
                    // afterwards.
                    IsBusy = true;
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception("BlinkAsync", e);
                // Any other failure in the sequence is logged, and the controller is then
                // disconnected.
                await BtService.DisconnectControllerAsync(Device);
            }
            finally
            {
                _cancellationTokenSource?.Dispose();
                IsBusy = false;
                IsBlinking = false;
            }
        }
        protected bool CanBlink()
        {
            return !IsBusy && !IsBlinking;
        }
        protected void CancelBlink()
        {
            // Cancellation happens only while blinking. During the identify phase a cancel request
            // is ignored.
            if (IsBlinking) { _cancellationTokenSource?.Cancel(); }
        }

        private void UpdateControllerValue()
        {
            Name = DeviceUtils.DisplayName(_device);
            ControllerType = DeviceUtils.GetControllerType(Device);
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(ControllerType));
            UpdateRssiDataInUi();
        }

        public void SetExtendedParameter(ControllerAdvDataUpdateMessage message)
        {
            FwVersion = message.FirmwareVersion;
            BtFwVersion = message.BtFirmwareVersion;
            RemainingFreeAccessTime = message.RemainingFreeAccessTime;
            StatusFlag = message.StatusFlag;
            _integrityHash = message.ConfigurationIntegrityHash;
            // Whether bit 1 is set in the status flag decides between the custom and the default
            // admin password type. This path never produces Unknown.
            AdminPwdType = BitUtils.IsBitSet(StatusFlag, 1) ? AdminPasswordTypes.Custom : AdminPasswordTypes.Default; 
            // Setting this flag is what lets HasParameters and DescriptionExtended treat a
            // new-format controller as having its data.
            HasExtendedParameter = true;
            RefreshExtendsParameter();
            UpdateRssiDataInUi();
        }

        protected virtual void UpdateRssiDataInUi(bool forceUpdate = false)
        {
            RaisePropertyChanged(nameof(ReceivedSignalStrengthIndication));
            RaisePropertyChanged(nameof(DevRssiText));
            RaisePropertyChanged(nameof(SignalLevel));
        }
        protected virtual async void UpdateFwDataInUi()
        {
            RaisePropertyChanged(nameof(FwVersion));
            RaisePropertyChanged(nameof(BtFwVersion));
            RaisePropertyChanged(nameof(IsFwVersionAvailable));
            RaisePropertyChanged(nameof(IsBtFwVersionAvailable));
            RaisePropertyChanged(nameof(IsNewFwVersionAvailable));
            RaisePropertyChanged(nameof(IsNewBtFwVersionAvailable));
            RaisePropertyChanged(nameof(IsFwVersionVisible));
            RaisePropertyChanged(nameof(IsBtFwVersionVisible));
        }
        protected virtual void UpdatePwdDataInUi()
        {
            RaisePropertyChanged(nameof(RemainingFreeAccessTime));
            RaisePropertyChanged(nameof(IsFreeTimeExpired));
        }
        protected virtual void UpdateConnectPropertyInUi()
        {
            RaisePropertyChanged(nameof(IsConnected));
            RaisePropertyChanged(nameof(Status));
        }
        protected virtual void UpdateBusyPropertyInUi()
        {
            RaisePropertyChanged(nameof(IsBusy));
            RaisePropertyChanged(nameof(BlinkingCommand));
            RaisePropertyChanged(nameof(Status));
        }
        protected virtual void UpdateBlinkingPropertyInUi()
        {
            RaisePropertyChanged(nameof(IsBlinking));
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(BlinkingCommand));
        }

        private void RefreshExtendsParameter()
        {
            RaisePropertyChanged(nameof(HasExtendedParameter));
            RaisePropertyChanged(nameof(StatusFlag));
            RaisePropertyChanged(nameof(IntegrityHashHexValue));
            RaisePropertyChanged(nameof(DescriptionExtended));
        }

        /// <summary>
        /// The bands are tested in order, so a value on a shared boundary such as -85 goes to the
        /// first band whose IsBetween check accepts it. For example, -55 gives Level3. A value
        /// outside -1000 to 0, such as a positive reading of 5, falls through to Level1.
        /// </summary>
        private SignalLevels ConvertRssiToSignalLevels(int receivedSignalStrengthIndication)
        {
            // Wert < -85 dBm geht gar nicht
            // Wert > -85 dBm < - 60 dBm langsam
            // Wert > -60 dBm < - 50 dBm ok
            // Wert > -50 dBm optimal
            if (Utils.Utils.IsBetween(receivedSignalStrengthIndication, -1000, -85))
            {
                return SignalLevels.Level1;
            }
            if (Utils.Utils.IsBetween(receivedSignalStrengthIndication, -85, -60))
            {
                return SignalLevels.Level2;
            }
            if (Utils.Utils.IsBetween(receivedSignalStrengthIndication, -60, -50))
            {
                return SignalLevels.Level3;
            }
            if (Utils.Utils.IsBetween(receivedSignalStrengthIndication, -50, 0))
            {
                return SignalLevels.Level4;
            }

            return SignalLevels.Level1;
        }

        /// <summary>
        /// The value stops at zero, so the byte cannot wrap around to 255. The UI is refreshed even
        /// when nothing changed.
        /// </summary>
        protected void RemainingFreeAccessTimeDecrease()
        {
            if (RemainingFreeAccessTime > 0)
            {
                RemainingFreeAccessTime--;
            }
            UpdatePwdDataInUi();
        }
        public enum AdminPasswordTypes
        {
            Unknown = 0,
            Default = 1,
            Custom = 2
        }
        public enum SignalLevels
        {
            Level1 = 1,
            Level2,
            Level3,
            Level4
        }
    }
}
