/*
 * Backs one Bluetooth LE controller entry in a device list. It works out a protection state from
 * controller data and any stored admin password, and it exposes selection, password and refresh
 * commands along with a small list of pending actions. ReadDeviceStateFromControllerAsync and
 * CheckKnownAdminPasswordAsync each open a direct connection through BtService, read or verify
 * data, store the results in base-class properties and then disconnect. The password command asks
 * the user for a password, sets or unlocks it on the controller and saves it through
 * KnownControllersDataStore. Most display properties are computed, so they are re-raised whenever
 * their inputs change, and setting IsNewData to true triggers that refresh.
 */
using Acr.UserDialogs;
using MR.Gestures;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Items;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{

    /// <summary>
    /// Declares its own PropertyChanged event, raised by OnPropertyChanged and
    /// NotifyPropertyChanged, next to the RaisePropertyChanged calls it inherits from the base
    /// class.
    /// </summary>
    public class MucotaControllerViewModel : BaseControllerViewModel, INotifyPropertyChanged
    {
        #region private members

        private bool _isSelected;
        private bool _isNewData;
        private bool _isInUpdateData;
        private bool _isInPwdConfiguration;
        /// <summary>
        /// Guards StartUpdateRemainingOpTime so that a second read of the controller does not start
        /// a second countdown loop alongside one that is still running.
        /// </summary>
        private bool _isUpdateOpTimeRun;

        #endregion private members

        #region public properties
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pending actions for this controller; AddAction keeps at most one entry per ActionType.
        /// </summary>
        public List<MucotaActionModel> ActionList { get; set; }

        // Indicates if this controller is selectable. 
        // It is selectable if free access is still valid
        // or if the known admin password has been checked.
        public bool IsSelectable =>
            (ProtectionState == ProtectionStates.ProtectedKnownAdminPasswordAndChecked
            || ProtectionState == ProtectionStates.FreeAccessAdminPasswordValid);

        // Indicates if this controller is selected in the devices view
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Selection is forced to false while the controller is not selectable, so asking
                // for true in the ProtectedKnownAdminPassword state still leaves it unselected.
                _isSelected = (IsSelectable && value);
                // The checkbox image depends on the selection, so it is re-raised together with
                // IsSelected.
                RaisePropertyChanged(nameof(ControllerTypeImage));
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsNewData
        {
            get
            {
                return _isNewData;
            }
            set
            {
                if (_isNewData == value)
                    return;
                _isNewData = value;
                // Only a change to true is announced; NotifyPropertyChanged then refreshes
                // firmware and password data and sets the flag back to false, so each true
                // assignment acts as a one-shot refresh pulse.
                if (value)
                    NotifyPropertyChanged(nameof(IsNewData));
            }
        }

        public bool IsInUpdateData
        {
            get
            {
                return _isInUpdateData;
            }
            set
            {
                if (_isInUpdateData == value)
                    return;

                _isInUpdateData = value;
                // The busy-related properties, including CanCommandExecuted, are re-raised
                // whenever this flag changes.
                UpdateBusyPropertyInUi();
            }
        }

        public bool IsInPwdConfiguration
        {
            get
            {
                return _isInPwdConfiguration;
            }
            set
            {
                if (_isInPwdConfiguration == value)
                    return;
                _isInPwdConfiguration = value;
                UpdateBusyPropertyInUi();
            }
        }

        /// <summary>
        /// True only when no data update, busy state, blinking or password configuration is in
        /// progress; the password command is enabled only while this holds.
        /// </summary>
        public bool CanCommandExecuted => !IsInUpdateData && !IsBusy && !IsBlinking && !IsInPwdConfiguration;
        
        // Check if the selection image type
        // if not selectable => DisableCheck image
        // Else if NOT selected => Uncheck image
        // Else if selected => check image
        public string ControllerTypeImage
        {
            get
            {
                if (!IsSelectable)
                    return "DisabledCheck.png";
                if (!_isSelected)
                    return "Uncheck.png";
                else
                    return "Check.png";
            }
        }

        /// <summary>
        /// Has no backing field and is recomputed from base-class data on every read, so the UI
        /// learns of changes only through UpdatePwdDataInUi.
        /// </summary>
        public ProtectionStates ProtectionState
        {
            get
            {
                return GetDeviceProtectionState();
            }
        }

        /// <summary>
        /// Decision tree: no parameters gives Unknown. A custom admin password gives
        /// ProtectedKnownAdminPasswordAndChecked when the controller is known, its stored password
        /// is not empty and it has been checked. It gives ProtectedKnownAdminPassword when that
        /// password is stored but unchecked, and ProtectedUnknownAdminPassword otherwise. Any other
        /// password type counts as free access, and the state depends only on IsFreeTimeExpired.
        /// </summary>
        private ProtectionStates GetDeviceProtectionState()
        {
            if (HasParameters)
            {
                if (AdminPwdType == AdminPasswordTypes.Custom)
                {
                    if (KnownController)
                    {
                        if (KnownAdminPassword != "")
                        {
                            if (IsKnownPasswordChecked)
                            {
                                return ProtectionStates.ProtectedKnownAdminPasswordAndChecked;
                            }
                            else
                                return ProtectionStates.ProtectedKnownAdminPassword;
                        }
                        else
                        {
                            // A known controller with an empty stored password is treated like an
                            // unknown one; CheckKnownAdminPasswordAsync clears the password to
                            // reach this state after a failed check.
                            return ProtectionStates.ProtectedUnknownAdminPassword;
                        }
                    }
                    else
                        // Admin Password is unknown
                        return ProtectionStates.ProtectedUnknownAdminPassword;
                }
                else
                {
                    if (IsFreeTimeExpired)
                        return ProtectionStates.FreeAccessAdminPasswordExpired;
                    else
                        return ProtectionStates.FreeAccessAdminPasswordValid;
                }
            }

            return ProtectionStates.Unknown;
        }

        public string ProtectionStateTime
        {
            get
            {
                // Returns an empty string until extended parameters exist or data has been read
                // from the controller.
                if (!HasExtendedParameter && !HasReadDatadFromController)
                    return "";
                // Example: with 75 minutes remaining and time not expired, this shows 75 followed
                // by the localized minute unit; once expired it shows a dash.
                return IsFreeTimeExpired ? "-" : string.Format("{0}{1}", RemainingFreeAccessTime, AppResources.UmMinute);
            }
        }


        public bool IsProtectionStateTimeVisible => ProtectionState == ProtectionStates.FreeAccessAdminPasswordExpired ||
                                                    ProtectionState == ProtectionStates.FreeAccessAdminPasswordValid;


        public bool IsDevRssiTextVisible
        {
            get
            {
                // Tied to the user service's IsGod flag rather than to any controller state.
                return UserService.IsGod;
            }
        }


        public bool IsBlinkVisible
        {
            get
            {
                return IsBlinking;
            }
        }

        // Command string property
        public string PasswordCommandText
        {
            get
            {
                // Text for the password button; the checked known-password state gets an empty
                // string because the button is hidden there.
                switch (ProtectionState)
                {
                    case ProtectionStates.FreeAccessAdminPasswordExpired:
                        return AppResources.MucotaCtrsCommandAccessDenied;

                    case ProtectionStates.FreeAccessAdminPasswordValid:
                        return AppResources.MucotaCtrsCommandSetPassword;

                    case ProtectionStates.ProtectedUnknownAdminPassword:
                        return AppResources.MucotaCtrsCommandUnlockPassword;

                    case ProtectionStates.Unknown:
                        return AppResources.MucotaCtrsCommandUnknown;

                    case ProtectionStates.ProtectedKnownAdminPassword:
                        return AppResources.MucotaCtrsCommandKnownAdminPwd;
                    case ProtectionStates.ProtectedKnownAdminPasswordAndChecked:
                        return "";
                    default:
                        return AppResources.MucotaCtrsCommandUnknownState;
                }
            }
        }

        // Command visibility
        public bool IsPasswordCommandEnabled
        {
            get
            {
                // Enabled only for free access with a valid timer and for a protected controller
                // with an unknown password, which are the two states SetAdminPasswordAsync acts
                // on, and then only while CanCommandExecuted is true. Every other state, including
                // expired free access and a known but unchecked password, falls through to false.
                switch (ProtectionState)
                {
                    case ProtectionStates.FreeAccessAdminPasswordValid:
                    case ProtectionStates.ProtectedUnknownAdminPassword:
                        
                        if (CanCommandExecuted)
                            return true;
                         
                        return false;

                    case ProtectionStates.Unknown:
                    case ProtectionStates.ProtectedKnownAdminPasswordAndChecked:
                    default:
                        return false;
                }
            }
        }

        public bool IsPasswordCommandVisible
        {
            get
            {
                // Visible in every named state except ProtectedKnownAdminPasswordAndChecked, so
                // the button can still show its state text even when it is disabled.
                switch (ProtectionState)
                {
                    case ProtectionStates.Unknown:
                        return true;

                    case ProtectionStates.FreeAccessAdminPasswordValid:
                    case ProtectionStates.FreeAccessAdminPasswordExpired:
                    case ProtectionStates.ProtectedUnknownAdminPassword:
                        return true;

                    case ProtectionStates.ProtectedKnownAdminPassword:
                        return true;
                    case ProtectionStates.ProtectedKnownAdminPasswordAndChecked:
                        return false;

                    default:
                        return false;
                }
            }
        }

        // For cool look, this 'Read Data' button in UI is disabled if controller contains updated data (new FW version)
        public bool IsRefreshDataCommandVisible
        {
            get
            {
                return !IsNewAdvertisingVersion;
            }
        }

        public IPcsParameterHandler PcsHandler { get; set; }

        public MucotaActionModel CurrentAction { get; set; }
        #endregion public properties

        #region public methods
        
        public MucotaControllerViewModel(IDevice device, IBluetoothService bluetoothService, IKnownControllersDataStore knownControllersDataStore, IUserService userService)
              : base(device, bluetoothService, knownControllersDataStore, userService)
        {
            _isSelected = false;
            _isUpdateOpTimeRun = false;
            // Creates the empty action list before AddAction or RemoveAllActionsExecutedAndDone
            // can be called on it.
            InitializeActionList();

            // Takes the initial connection flag from the BLE device state at construction; later
            // reads and checks overwrite it.
            IsConnected = (device.State == Plugin.BLE.Abstractions.DeviceState.Connected);
        }


        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // Commands declared below:
        public ICommand ToggleSelectionController
        {
            get
            {
                // Each read of this property returns a new Command instance.
                return new Command(() =>
                {
                    // Clears any stale selection when the controller is no longer selectable,
                    // instead of toggling it.
                    if (!IsSelectable)
                    {
                        IsSelected = false;
                        return;
                    }
                    else
                    {
                        IsSelected = !IsSelected;
                    }
                });
            }
        }


        public ICommand PasswordCommand
        {
            get
            {
                return new Command(() =>
                {
                    // SetAdminPasswordAsync is async void, so the command returns at once and any
                    // exception that escapes the method is not seen here.
                    SetAdminPasswordAsync();
                });
            }
        }


        public ICommand RefreshDataCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Only clears local data and pulses the UI refresh; no Bluetooth traffic
                    // happens here, so the controller has to be read again to fill these values.
                    HasReadDatadFromController = false;
                    FwVersion = null;
                    BtFwVersion = null;
                    IsNewData = true;   // refresh the UI without any test to read parameters from controller
                });
            }
        }


        #region other access to controller

        public async Task<bool> ReadDeviceStateFromControllerAsync()
        {
            // The four flags record the admin-type read, the controller firmware read, the BT
            // firmware read and the timer or custom-password result; any single success is enough
            // to apply the collected values.
            bool resData0 = false, resData1 = false, res_b = false, resData3 = false;

            bool hasCustomAdminPassword = false;
            bool StartUpdateOpTime = false;
            // Remaining free-access minutes to store; it stays 0 for a custom password, a locked
            // controller or any other answer.
            byte remainOpTime = 0;
            try
            {
                IPcsParameterHandler pcsHandler;

                (IsConnected, pcsHandler) = await BtService.DirectBtConnectionAsync(Device);

                if (IsConnected)
                {
                    //
                    // Start Read AdminPwd Mode
                    AnswerType c;
                    (resData0, c) = await BtService.DirectCheckAdminTypeAuthenticationAsync(pcsHandler);

                    // A controller waiting for a custom password counts as a successful read even
                    // though no timer is read, and it has no free-access time.
                    if (c == AnswerType.WaitingCustomPassword)
                    {
                        resData3 = true;
                        hasCustomAdminPassword = true;
                        remainOpTime = 0;
                    }
                    else if (c == AnswerType.WaitingDefaultPassword)
                    {
                        hasCustomAdminPassword = false;
                        // Default-password controllers are authenticated with an empty password
                        // before the operation timer can be read.
                        if (await BtService.DirectAuthenticationAsync(pcsHandler, Device, ""))
                        {
                            OperationTimerPower op = new OperationTimerPower(pcsHandler);

                            uint ss;
                            (resData3, ss) = await op.GetAsync(true);

                            // The timer value is taken as elapsed minutes out of a 120-minute
                            // window. Example: 45 gives 120 - 45 = 75 remaining, and 130 gives 0.
                            // Because the result is never above 120, the byte cast cannot
                            // overflow.
                            remainOpTime = (byte)(ss > 120 ? 0 : 120 - ss);
                            StartUpdateOpTime = true;
                        }
                        else
                        {
                            // A failed default authentication stores 255, which lies outside the 1
                            // to 120 range that StartUpdateRemainingOpTime counts down.
                            remainOpTime = 255;
                            resData3 = false; ///// Wrong authendication
                        }

                    }
                    else if (c == AnswerType.ControllerLocked)
                    {
                        hasCustomAdminPassword = false;
                        remainOpTime = 0;
                    }

                    //
                    // End Read AdminPwd Mode.
                    //
                    // Start Read FirmwareVersion
                    var bulkControllerInfoHandler = new BulkData(pcsHandler);
                    (resData1, _) = await bulkControllerInfoHandler.GetAsync(true);
                    //
                    // Retry, if first try was not successful
                    if (!resData1)
                    {
                        (resData1, _) = await bulkControllerInfoHandler.GetAsync(true);
                    }
                    // End Read FirmwareVersion
                    //
                    // Start Read BT FirmwareVersion
                    var btFirmwareHandler = new BtFirmware(pcsHandler);
                    (res_b, _) = await btFirmwareHandler.GetAsync(true);
                    //
                    // Retry, if first try was not successful
                    if (!res_b)
                    {
                        (res_b, _) = await btFirmwareHandler.GetAsync(true);
                    }
                    // End Read BT FirmwareVersion
                    //
                    //
                    if (resData0 | resData1 | res_b | resData3)     // Means something has been read
                    {
                        FwVersion = bulkControllerInfoHandler.FwVersion;
                        BtFwVersion = btFirmwareHandler.BtFwVersion;

                        RemainingFreeAccessTime = remainOpTime;
                        AdminPwdType = hasCustomAdminPassword ? AdminPasswordTypes.Custom : AdminPasswordTypes.Default;
                        HasReadDatadFromController = true;
                        // The countdown starts only after a successful default-password
                        // authentication and only when no countdown loop is already running.
                        if (StartUpdateOpTime && !_isUpdateOpTimeRun)
                        {
                            StartUpdateRemainingOpTime();

                        }
                    }
                }
                {
                    // This block runs whether or not the connection succeeded, so every attempt
                    // ends with a disconnection; IsConnected becomes false when the disconnection
                    // reports success.
                    IsConnected = !await BtService.DirectDisconnectionAsync(Device);
                }
                // True means only that no exception occurred; it does not mean that any data was
                // read.
                return true;
            }
            catch (Exception exp)
            {
                Console.WriteLine("ReadDeviceStateFromControllerAsync => Error: " + exp.Message);
                // The exception path also disconnects, so the device is not left connected after a
                // failed read.
                IsConnected = !await BtService.DirectDisconnectionAsync(Device);
                return false;
            }

        }

        // Check if admin password is known
        public async Task<bool> CheckKnownAdminPasswordAsync()
        {
            try
            {
                // Marks the controller as connected before the attempt and resets the flag to
                // false on both exit paths.
                IsConnected = true;
                bool respData;
                (respData, _) = await BtService.DirectSecureConnectionAsync(Device, KnownAdminPassword);
                // A successful secure connection with the stored password leads to
                // ProtectedKnownAdminPasswordAndChecked.
                if (respData)
                    IsKnownPasswordChecked = true;
                else
                {
                    // A rejected password is also marked as checked, but the stored password is
                    // cleared, so ProtectionState becomes ProtectedUnknownAdminPassword and the
                    // unlock command is offered.
                    IsKnownPasswordChecked = true;
                    KnownAdminPassword = "";
                }
                await BtService.DirectDisconnectionAsync(Device);
                IsConnected = false;
                // Returns true whether or not the password was accepted; false is returned only
                // when an exception occurs.
                return true;
            }
            catch (Exception exp)
            {
                await BtService.DirectDisconnectionAsync(Device);
                IsConnected = false;
                Console.WriteLine(exp);
                return false;
            }
        }

        /// <summary>
        /// Runs as async void and is not awaited. After a 500 ms delay it calls
        /// RemainingFreeAccessTimeDecrease once per minute while the remaining time is between 1
        /// and 120. Example: starting at 3, it calls the method about three times over two minutes,
        /// if each call lowers the time by one.
        /// </summary>
        public async void StartUpdateRemainingOpTime()
        {
            _isUpdateOpTimeRun = true;
            await Task.Delay(500);
            while (RemainingFreeAccessTime > 0 && RemainingFreeAccessTime <= 120)
            {
                RemainingFreeAccessTimeDecrease();
                await Task.Delay(60000);
            }
            // Clearing the flag when the loop ends lets a later read start a new countdown.
            _isUpdateOpTimeRun = false;
        }

        #endregion

        #endregion public methods

        #region private methods

        /// <summary>
        /// The protection-related properties are computed, so each must be re-raised here when
        /// password or parameter data changes; NotifyPropertyChanged calls this on each IsNewData
        /// pulse.
        /// </summary>
        protected override void UpdatePwdDataInUi()
        {
            base.UpdatePwdDataInUi();

            RaisePropertyChanged(nameof(HasParameters));
            RaisePropertyChanged(nameof(ProtectionState));
            RaisePropertyChanged(nameof(IsSelectable));
            RaisePropertyChanged(nameof(ControllerTypeImage));
            RaisePropertyChanged(nameof(PasswordCommandText));
            RaisePropertyChanged(nameof(IsPasswordCommandEnabled));
            RaisePropertyChanged(nameof(IsPasswordCommandVisible));
            RaisePropertyChanged(nameof(IsProtectionStateTimeVisible));
        }

        /// <summary>
        /// Called from the IsInUpdateData and IsInPwdConfiguration setters so that bindings to
        /// CanCommandExecuted are refreshed.
        /// </summary>
        protected override void UpdateBusyPropertyInUi()
        {
            base.UpdateBusyPropertyInUi();

            RaisePropertyChanged(nameof(IsInUpdateData));
            RaisePropertyChanged(nameof(IsInPwdConfiguration));
            RaisePropertyChanged(nameof(CanCommandExecuted));
        }

        /// <summary>
        /// CanCommandExecuted also depends on IsBlinking, so blinking changes must refresh it too.
        /// </summary>
        protected override void UpdateBlinkingPropertyInUi()
        {
            base.UpdateBlinkingPropertyInUi();

            RaisePropertyChanged(nameof(CanCommandExecuted));
        }

        public void SetCurrentAction(MucotaActionModel act)
        {
            CurrentAction = act;
        }

        /// <summary>
        /// Acts only when the password command is enabled by state. With free access the entered
        /// text becomes a new admin password set over a connection made with the default empty
        /// password. With an unknown custom password the entered text is used only to unlock the
        /// controller.
        /// </summary>
        private async void SetAdminPasswordAsync()      // Set Admin-Password
        {
            if (ProtectionState == ProtectionStates.FreeAccessAdminPasswordValid
               || ProtectionState == ProtectionStates.ProtectedUnknownAdminPassword)
            {
                var userDialog = ServiceUtils.GetService<IUserDialogs>();
                // The state is captured once here, because the code below changes
                // IsKnownPasswordChecked and KnownAdminPassword, and with them ProtectionState.
                bool fromFreePwd = ProtectionState == ProtectionStates.FreeAccessAdminPasswordValid;
                var prmTitile = AppResources.DeviceAdminPassword;
                var prmMsg = AppResources.MucotaSetPasswordMessage;
                var prmaHldr = fromFreePwd ? AppResources.DeviceAdminPasswordPlaceHolder : AppResources.MucotaSetPasswordUnlockPlaceHolder;
                var res = await userDialog.PromptAsync(prmMsg, prmTitile, AppResources.Ok, AppResources.Cancel, prmaHldr, InputType.Password);
                if (res.Ok)
                {
                    // An empty entry is refused with an alert; it would not differ from the
                    // default password used for free access.
                    if (res.Text == "")
                    {
                        prmMsg = AppResources.MucotaSetPasswordInvalidPassword;
                        await userDialog.AlertAsync(prmMsg, prmTitile, AppResources.Ok);
                    }
                    else
                    {
                        // Marks the controller busy, which disables the password command through
                        // CanCommandExecuted until the flag is cleared at the end of the method.
                        IsInPwdConfiguration = true;
                        userDialog.ShowLoading(AppResources.PleaseWait);

                        // When unlocking, the entered text is both the old and the new password,
                        // so a successful connection proves it and it is then stored unchanged.
                        var oldPwd = fromFreePwd ? "" : res.Text;
                        var newPwd = res.Text;

                        try
                        {
                            var (resp, pcsHandler) = await BtService.DirectSecureConnectionAsync(Device, oldPwd);
                            if (resp)
                            {
                                if (fromFreePwd)
                                {
                                    var adPrm = new AdminPasswordParameter(pcsHandler);

                                    resp = await adPrm.SetAsync(newPwd);
                                    // The disconnection result is combined with the set result, so
                                    // verification runs only if both succeed.
                                    resp = await BtService.DirectDisconnectionAsync(Device) && resp;
                                    if (resp)
                                    {
                                        // Check if new password is Ok
                                        await Task.Delay(200);
                                        (resp, pcsHandler) = await BtService.DirectSecureConnectionAsync(Device, newPwd);
                                        if (resp)
                                            IsKnownPasswordChecked = true;

                                        await BtService.DirectDisconnectionAsync(Device);
                                    }
                                }
                                else
                                {
                                    // Not required, because protection status is LOCKED
                                    // NO need to try to set admin password as factory default which was not accepted by controller 
                                    await BtService.DirectDisconnectionAsync(Device);
                                    // In the unlock path the successful secure connection already
                                    // proved the password, so it is marked as checked without a
                                    // separate verification.
                                    IsKnownPasswordChecked = true;  // Also set to true, otherwise refreshlist not possible any more
                                }
                                if (IsKnownPasswordChecked)
                                {
                                    // Save or Update
                                    var saveCrtl = await KnownControllersDataStore.LoadControllerByIdNumberAsync(Device.Id);
                                    if (saveCrtl != null)
                                    {
                                        saveCrtl.AdminPassword = newPwd;
                                    }
                                    else
                                    {
                                        saveCrtl = new ControllerInfo
                                        {
                                            Id = Device.Id,
                                            Type = ControllerType,
                                            Name = Name,
                                            FwVersion = VersionUtils.ToVersion(FwVersion, 3).ToString(),     // To have format like 1.03
                                            AdminPassword = newPwd,
                                        };
                                    }
                                    // The stored record and the in-memory KnownController and
                                    // KnownAdminPassword must agree so that later state checks see
                                    // the password as known.
                                    await KnownControllersDataStore.SaveOrUpdateAsync(saveCrtl);

                                    KnownController = true;
                                    KnownAdminPassword = newPwd;
                                }

                                // Pulses a refresh so the new protection state, button text and
                                // selectability reach the UI.
                                IsNewData = true;
                            }
                        }
                        catch (Exception exp)
                        {
                            Console.WriteLine("SetAdminPasswordAsync => Error: " + exp.Message);
                            // Disconnects after a failure so the device is not left connected; the
                            // busy flag is still cleared at the end of the method.
                            await BtService.DirectDisconnectionAsync(Device);
                        }
                    }
                }
                // Runs even when the prompt was cancelled or the password was empty.
                userDialog.HideLoading();
            }
            // Set outside the state check, so the busy flag is cleared on every exit that reaches
            // this line.
            IsInPwdConfiguration = false;
        }

        /// <summary>
        /// Raises this class's own PropertyChanged event. For IsNewData it also runs the firmware
        /// and password UI refreshes and resets the flag. Setting the flag back to false does not
        /// notify again, so this does not recurse. When no handler is attached, nothing is raised
        /// and the flag stays true.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                if (propertyName == nameof(IsNewData))
                {
                    this.UpdateFwDataInUi();
                    this.UpdatePwdDataInUi();
                    IsNewData = false;
                }
            }
        }

        #endregion private methods


        #region new actions implementation ****************************

        /// <summary>
        /// Reuses the existing list by clearing it, so any code holding a reference to ActionList
        /// sees it emptied.
        /// </summary>
        public void InitializeActionList()
        {
            if (ActionList == null)
                ActionList = new List<MucotaActionModel> { };
            else
                ActionList.Clear();

        }

        /// <summary>
        /// When an action of the same ActionType is already present, the new one is ignored, along
        /// with its Priority.
        /// </summary>
        public void AddAction(ActionVM action)
        {
            // Add only if different actions found!
            if (!ActionList.Any(x => x.ActionType == action.ActionType))
                ActionList.Add(new MucotaActionModel
                {
                    ActionType = action.ActionType,
                    Priority = action.Priority
                });
        }

        public void RemoveAllActionsExecutedAndDone()
        {
            // The matching items are first copied with ToList, because removing items from
            // ActionList while the query still enumerates it would throw an
            // InvalidOperationException. Only actions that are both Completed and Done are
            // removed.
            foreach (var item in (from x in ActionList where x.State == MucotaActionModel.ActionStates.Completed && x.Result == MucotaActionModel.ActionResults.Done select x).ToList())
            {
                ActionList.Remove(item);
            }
        }
        #endregion

    }
}
