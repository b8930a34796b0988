/*
 * Drives a three-phase wizard for bulk work on Bluetooth controllers: phase 1 scans and lets the
 * user select controllers, phase 2 selects actions, and phase 3 executes them. Each phase is
 * backed by a child view model that receives this instance as ParentVm. Assigning CurrentPhase is
 * the single transition point: it recomputes header texts and flags, raises change notifications
 * for every bound button property, then performs the phase's side effects, such as switching
 * scanning on or off, resetting or filling each controller's action list, and confirming and
 * starting execution. The left, centre and right buttons move between phases or control execution
 * according to phase and execution state. Scans restart after ending when the auto-restart
 * settings allow it and ShouldScan is still set. Leaving the screen stops scanning, disconnects
 * connected controllers and passes true to the sleep-mode call, which ViewAppeared passes false.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.ViewModels.Items;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    [Permission(AppType.Config)]
    public class MucotaViewModel : BaseControllersListViewModel
    {
        #region Variables...

        private string _headerTitle = "";
        private string _headerDescription = "";

        private MucotaPhases _currentPhase;
        /// <summary>
        /// Both conditions are required, so an interval of 0 disables automatic restart even when
        /// the start flag is on.
        /// </summary>
        private bool IsAutoRestartBtScanEnabled { get { return AppSettingsHC.MucotaSets.PeriodicalBtScanAutomaticStart && AppSettingsHC.MucotaSets.BtScanIntervalInS > 0; } }
        private SystemUtils _sysUtils;

        #endregion

        #region Properties...

        /// <summary>
        /// Constant true.
        /// </summary>
        public bool ConsoleView { get { return true; } }
        public bool IsConsoleEnabled { get; set; }
        public bool IsInfoLabelVisible { get; set; }

        
        #endregion

        #region Construtor...

        public MucotaViewModel(IBluetoothService bleService, IKnownControllersDataStore knownControllersDataStore, IFirmwareUpdateService fwUpdateService, ISystemUtils sysUtils) : base(bleService, knownControllersDataStore, fwUpdateService)
        {
            // Wraps the injected ISystemUtils. Only the wrapper is kept.
            _sysUtils = new SystemUtils(sysUtils);
            Title = AppResources.MucotaMenuTitle;

            //Setup variables
            PhControllersVm = new MucotaPhControllersViewModel(BtService, KnownControllersDataStore, fwUpdateService) { ParentVm = this };
            // All three child view models are built before CurrentPhase is assigned below.
            PhActionsVm = new MucotaPhActionsViewModel() { ParentVm = this };
            PhExecutionVm = new MucotaPhExecutionViewModel(BtService, KnownControllersDataStore, fwUpdateService) { ParentVm = this };

            // This must follow the child view model creation. The setter runs the Phase1 entry,
            // which sets ShouldScan and walks PhControllersVm.Controllers, and RefreshUiControls
            // reads all three children.
            CurrentPhase = MucotaPhases.Phase1;

            //Disconnects the controller
            if (ActiveController != null)
                BleControllerManager.DisconnectControllerAsync(ActiveController);
            //Commands
            InitializeCommands();
        }

        #endregion

        #region Base methods...

        /// <summary>
        /// Scanning starts on appearance only in phase 1 and only when the setting asks for it.
        /// StartScanningAsync also needs ShouldScan to be true, which phase 1 entry sets.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            if(IsPhase1 && AppSettingsHC.MucotaSets.StartScanWhenEnterOnInterface)
                await StartScanningAsync();

            _sysUtils.MobileDevice_SleepMode_Active(false);
        }

        /// <summary>
        /// CloseAllActivityBeforeExit runs up to its first await and base.Suspended then proceeds.
        /// The direct disconnections and sleep-mode call finish afterwards.
        /// </summary>
        public override async void Suspended()
        {
            CloseAllActivityBeforeExit();
            base.Suspended();
        }

        /// <summary>
        /// As in Suspended, the base close starts while the exit work's awaits may still be
        /// pending.
        /// </summary>
        public override async Task<bool> Close()
        {
            CloseAllActivityBeforeExit();
            return await base.Close();
        }

        /// <summary>
        /// After the base refreshes IsScanning, this waits the configured interval and restarts
        /// only if ShouldScan is still true. Leaving phase 1 or exiting during the wait clears the
        /// flag and drops the restart, and StartScanningAsync additionally refuses outside phase 1.
        /// </summary>
        protected override async void OnScanningForControllersEnded(Messages.Bluetooth.ScanningForControllersEndedMessage message)
        {
            base.OnScanningForControllersEnded(message);
            try
            {
                if (IsAutoRestartBtScanEnabled)
                {
                    await Task.Delay(MeasureConverter.TimeInMs(AppSettingsHC.MucotaSets.BtScanIntervalInS));
                    if (ShouldScan)
                        await StartScanningAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("OnScanningForControllersEnded", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringScanningEnded);
            }
        }

        
        #endregion End...

        #region Commands...

        /// <summary>
        /// Each get creates a new Command. All three commands just forward to the matching button
        /// method.
        /// </summary>
        public ICommand LeftButtonCommand => new Command(() =>
        {
            LeftButton();
        });

        public ICommand CenterButtonCommand => new Command(() =>
        {
            CenterButton();
        });

        public ICommand RightButtonCommand => new Command(() =>
        {
            RightButton();
        });

        #endregion End...

        #region Methods...

        /// <summary>
        /// Steps back one phase from phase 2 or phase 3, and does nothing in phase 1. Decrementing
        /// the enum goes through the setter, so Phase3 to Phase2 reruns phase 2 entry, which stops
        /// scanning and resets the selected controllers' action lists.
        /// </summary>
        private void LeftButton()
        {
            switch (CurrentPhase)
            {
                case MucotaPhases.Phase1:
                    
                    break;

                case MucotaPhases.Phase2:
                case MucotaPhases.Phase3:
                    CurrentPhase--;
                    break;
                    
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts only in phase 3. Started or InExecution cancels the run, and EndWithError retries
        /// only the failed actions. Neither call is awaited.
        /// </summary>
        private void CenterButton()
        {
            switch (CurrentPhase)
            {
                case MucotaPhases.Phase1:
                case MucotaPhases.Phase2:
                    break;

                case MucotaPhases.Phase3:
                    switch (PhExecutionVm.MucotaExecutionState)
                    {
                        case MucotaPhExecutionViewModel.MucotaExecutionStates.Started:
                        case MucotaPhExecutionViewModel.MucotaExecutionStates.InExecution:
                            PhExecutionVm.CancelUpdateAsync();
                            break;

                        case MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError:
                            PhExecutionVm.StartUploadOfOnlyFailedActionAsync();
                            break;

                        case MucotaPhExecutionViewModel.MucotaExecutionStates.ReadyToStart:
                        case MucotaPhExecutionViewModel.MucotaExecutionStates.End:
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances from phase 1 or phase 2. From phase 3 it clears the retry flag and the
        /// controller list before returning to phase 1, so the Phase1 entry reinitialises action
        /// lists on the list as it stands after clearing.
        /// </summary>
        private void RightButton()
        {
            switch (CurrentPhase)
            {
                case MucotaPhases.Phase1:
                case MucotaPhases.Phase2:
                    CurrentPhase++;
                    break;

                case MucotaPhases.Phase3:
                    PhExecutionVm.IsRetryStartActionsExecution = false;
                    PhControllersVm.ClearControllerList();
                    CurrentPhase = MucotaPhases.Phase1;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts a scan only in phase 1, only when no scan is running, and only when ShouldScan is
        /// set. It uses the configured mode and duration, then after a fixed 3000 ms delay starts
        /// the controllers' data and password update if that task is not already running. The
        /// update is not awaited.
        /// </summary>
        public async Task StartScanningAsync()
        {
            try
            {
                if (!IsPhase1) return;

                if (BtService.IsScanning || !ShouldScan) return;

                if (!BtService.IsScanning)
                    await BtService.StartScanningForControllersAsync(AppSettingsHC.MucotaSets.BtScanMode, MeasureConverter.TimeInMs(AppSettingsHC.MucotaSets.BtScanTmeInS));

                ShouldScan = true;

                if (!PhControllersVm.IsTaskUpdateDataAndPasswordInExecution)
                {
                    await Task.Delay(3000);
                    PhControllersVm.ControllerUpdateDataAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("StartScanningAsync", ex);
            }
        }

        /// <summary>
        /// Order matters: scanning stop is requested first without awaiting it, then the
        /// update-task flag is cleared, then each connected controller is disconnected directly,
        /// then the active controller, and finally sleep mode is set. IsConnected becomes the
        /// inverse of the disconnection result, so a true result leaves IsConnected false.
        /// </summary>
        public async Task CloseAllActivityBeforeExit()
        {
            StopScanningAsync();

            PhControllersVm.IsTaskUpdateDataAndPasswordInExecution = false;
            foreach (var ctrl in PhControllersVm.Controllers)
            {
                if(ctrl.IsDeviceConnected)
                {
                    var result = await BtService.DirectDisconnectionAsync(ctrl.Device);
                    ctrl.IsConnected = !result;
                }
            }

            await BleControllerManager.DisconnectControllerAsync(ActiveController);
            _sysUtils.MobileDevice_SleepMode_Active(true);
        }
        
        /// <summary>
        /// Matches controllers by device Id. An unknown Id creates an item (with its custom name
        /// resolved) and adds it, while a known Id just swaps in the new device object.
        /// SingleOrDefault throws if two items share an Id, and that exception is printed and
        /// rethrown.
        /// </summary>
        protected override async void DeviceDiscovered(Plugin.BLE.Abstractions.Contracts.IDevice device)
        {
            try
            {
                var ctrl = PhControllersVm.Controllers.SingleOrDefault(d => d.Device.Id == device.Id);
                if (ctrl == null)
                {
                    var newCtrl = await PhControllersVm.CreateControllerVmFromDeviceAsync(device);
                    PhControllersVm.AddController(newCtrl);
                }
                else
                {
                    ctrl.Device = device;
                }

                RefreshUiControls();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

        }

        /// <summary>
        /// Updates only devices already in the list; advertisement data for an unknown device is
        /// ignored. IsNewData marks the item as having fresh data.
        /// </summary>
        protected override void ControllerAdvDataUpdate(Messages.Bluetooth.ControllerAdvDataUpdateMessage message)
        {
            var vm = PhControllersVm.Controllers.FirstOrDefault(x => x.Device.Id == message.Device.Id);
            if (vm != null)
            {
                vm.SetExtendedParameter(message);
                vm.IsNewData = true;
            }
        }

        /// <summary>
        /// Wraps the text, UI command and tab into a DebugMessage and publishes it. Phase 3 entry
        /// uses this with an empty text and Cls.
        /// </summary>
        public void DirectMessage(string msg, DebugMessage.UiCommands cmd = DebugMessage.UiCommands.None, int tab = 0)
        {
            DebugMessage msg1 = new DebugMessage(msg, cmd, tab);
            EventAggregator.Publish<DirectControllerConnectionMessageEvent, DebugMessage>(msg1);
        }

        #endregion End...

        #region Page

        /// <summary>
        /// Declaration order matters because the buttons step through phases with ++ and --.
        /// </summary>
        public enum MucotaPhases
        {
            Phase1,
            Phase2,
            Phase3
        }

        /// <summary>
        /// There is no equality check, so assigning the current phase again reruns every side
        /// effect, including phase 3's confirmation and execution start. UpdateFields runs before
        /// UpdateExecutionFields, so header texts and flags are refreshed before the side effects.
        /// </summary>
        public MucotaPhases CurrentPhase 
        { 
            get
            {
                return _currentPhase;
            }
            set
            {
                _currentPhase = value;
                UpdateFields();
                UpdateExecutionFields();
            }
        }

        public bool IsPhase1
        {
            get { return _currentPhase == MucotaPhases.Phase1; }
        }

        public bool IsPhase2
        {
            get { return _currentPhase == MucotaPhases.Phase2; }
        }

        public bool IsPhase3
        {
            get { return _currentPhase == MucotaPhases.Phase3; }
        }

        public MucotaPhControllersViewModel PhControllersVm { get; private set; }

        public MucotaPhActionsViewModel PhActionsVm { get; private set; }

        public MucotaPhExecutionViewModel PhExecutionVm { get; private set; }

        /// <summary>
        /// Read-only. Changed only by UpdateFields and announced through RefreshUiControls.
        /// </summary>
        public string HeaderTitle { get { return _headerTitle; }  }
        public string HeaderDescription { get { return _headerDescription; } }
        /// <summary>
        /// The header command shows only in phase 1 and only while PhControllersVm reports
        /// selectable controllers.
        /// </summary>
        public bool IsHeaderCommandVisible
        {
            get
            {
                return IsPhase1 && PhControllersVm.HasControllersSelectable;
            }
        }

        /// <summary>
        /// Empty in phase 1, where the left button does nothing.
        /// </summary>
        public string LeftButtonText
        {
            get
            {
                return IsPhase1 ? "" : AppResources.MucotaGoToBackPhase;
            }
        }

        public string CenterButtonText
        {
            get
            {
                return GetCenterButtonText();
            }
        }

        public string RightButtonText
        {
            get
            {
                return IsPhase3 ? AppResources.MucotaGoToFirstPhaseDone : AppResources.MucotaGoToNextPhase;
            }
        }

        /// <summary>
        /// Visible and enabled follow the same rule: always in phase 2, and in phase 3 only while
        /// no update task is running.
        /// </summary>
        public bool IsLeftButtonVisible
        {
            get
            {
                return IsPhase2 || (IsPhase3 && !PhExecutionVm.IsTaskUpdateInExecution);
            }
        }

        /// <summary>
        /// Only InExecution and EndWithError show the centre button. In ReadyToStart and Started it
        /// stays hidden even though GetCenterButtonText returns text for them.
        /// </summary>
        public bool IsCenterButtonVisible
        {
            get
            {
                var state = PhExecutionVm.MucotaExecutionState;
                return IsPhase3 && (state == MucotaPhExecutionViewModel.MucotaExecutionStates.InExecution
                    || state == MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError);
            }
        }

        /// <summary>
        /// Phase 1 needs at least one selected controller and phase 2 at least one selected action.
        /// Phase 3 needs a finished run, either End or EndWithError.
        /// </summary>
        public bool IsRightButtonVisible
        {
            get
            {
                var state = PhExecutionVm.MucotaExecutionState;
                return (IsPhase1 && PhControllersVm.SelectedItems > 0)
                    || (IsPhase2 && PhActionsVm.SelectedActionsCounter > 0)
                    || (IsPhase3 && (state == MucotaPhExecutionViewModel.MucotaExecutionStates.End
                        || state == MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError));
            }
        }

        public bool IsLeftButtonEnabled
        {
            get
            {
                return IsPhase2 || (IsPhase3 && !PhExecutionVm.IsTaskUpdateInExecution);
            }
        }

        /// <summary>
        /// Once a cancel is requested, the button is disabled during InExecution so cancel is not
        /// sent again. Retry after EndWithError stays enabled.
        /// </summary>
        public bool IsCenterButtonEnabled
        {
            get
            {
                var state = PhExecutionVm.MucotaExecutionState;
                return IsPhase3 && ((state == MucotaPhExecutionViewModel.MucotaExecutionStates.InExecution && !PhExecutionVm.CancelExecutionRequest)
                    || state == MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError);
            }
        }

        /// <summary>
        /// Looser than visibility: phases 1 and 2 are always enabled whatever the selection counts.
        /// </summary>
        public bool IsRightButtonEnabled
        {
            get
            {
                var state = PhExecutionVm.MucotaExecutionState;
                return IsPhase1 || IsPhase2
                    || (IsPhase3 && (state == MucotaPhExecutionViewModel.MucotaExecutionStates.End
                        || state == MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError));
            }
        }


        /// <summary>
        /// Fields are set directly, then one RefreshUiControls call notifies bindings. A value
        /// outside the three phases changes nothing but still refreshes.
        /// </summary>
        public void UpdateFields()
        {
            switch (CurrentPhase)
            {
                case MucotaPhases.Phase1:
                    _headerTitle = AppResources.MucotaPhase1Title;
                    _headerDescription = AppResources.MucotaPhase1TitleDescription;
                    IsConsoleEnabled = false;
                    IsInfoLabelVisible = true;
                    break;
                case MucotaPhases.Phase2:
                    _headerTitle = AppResources.MucotaPhase2Title;
                    _headerDescription = AppResources.MucotaPhase2TitleDescription;
                    IsConsoleEnabled = false;
                    IsInfoLabelVisible = false;
                    break;
                case MucotaPhases.Phase3:
                    _headerTitle = AppResources.MucotaPhase3Title;
                    _headerDescription = AppResources.MucotaPhase3TitleDescription;
                    IsConsoleEnabled = true;
                    IsInfoLabelVisible = false;
                    break;
                default:
                    break;
            }
            RefreshUiControls();
        }
        
        /// <summary>
        /// This is async void and the setter does not await it, so the phase 3 dialog completes
        /// after the setter returns. Phase 1 only sets ShouldScan and does not start a scan itself.
        /// Phases 2 and 3 stop scanning and clear the update-task flag. In phase 3, answering No
        /// assigns Phase2, which reruns phase 2 entry and resets the selected controllers' action
        /// lists.
        /// </summary>
        public async void UpdateExecutionFields()
        {
            switch (CurrentPhase)
            {
                case MucotaPhases.Phase1:
                    //Update BLE Recived controller....
                    ShouldScan = true;
                    //Reinitialize the action list an all controller;...
                    ActionListReInitialize();
                    break;
                case MucotaPhases.Phase2:
                    ShouldScan = false;
                    if (IsScanning)
                        StopScanningAsync();
                    PhControllersVm.IsTaskUpdateDataAndPasswordInExecution = false;
                    //Remove action list just from the controller selected;..
                    ActionListResetAllControllerSelected();
                    break;

                case MucotaPhases.Phase3:
                    DirectMessage("", DebugMessage.UiCommands.Cls);
                    ShouldScan = false;
                    if (IsScanning)
                        StopScanningAsync();
                    PhControllersVm.IsTaskUpdateDataAndPasswordInExecution = false;
                    PhExecutionVm.MucotaExecutionState = MucotaPhExecutionViewModel.MucotaExecutionStates.ReadyToStart;

                    if (await UserDialogs.ConfirmAsync(AppResources.MucotaStartProcessConfirmation, AppResources.MucotaMenuTitle, AppResources.Yes, AppResources.No))
                    {
                        ActionListSetActionsOnControllerSelected();
                        PhExecutionVm.IsRetryStartActionsExecution = false;
                        PhExecutionVm.StartActionsExecutionAsync();
                    }
                    else
                    {
                        CurrentPhase = MucotaPhases.Phase2;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Phase 3 maps each execution state to a label and returns "-" for any other state value.
        /// Every other phase returns an empty string.
        /// </summary>
        public string GetCenterButtonText()
        {
            if (IsPhase3)
            {
                switch (PhExecutionVm.MucotaExecutionState)
                {
                    case MucotaPhExecutionViewModel.MucotaExecutionStates.ReadyToStart:
                        return AppResources.MucotaStartUpdatePhase;
                        
                    case MucotaPhExecutionViewModel.MucotaExecutionStates.Started:
                    case MucotaPhExecutionViewModel.MucotaExecutionStates.InExecution:
                        return AppResources.MucotaCancelUpdatePhase;

                    case MucotaPhExecutionViewModel.MucotaExecutionStates.End:
                        return "";

                    case MucotaPhExecutionViewModel.MucotaExecutionStates.EndWithError:
                        return AppResources.MucotaRestartOnlyActionInError;
                    default:
                        return "-";
                }
            }
            return "";
        }

        /// <summary>
        /// Lists every bound property that depends on phase or child state. A new derived property
        /// must be added here, or the view will not see it change.
        /// </summary>
        public void RefreshUiControls()
        {
            RaisePropertyChanged(() => CurrentPhase);
            RaisePropertyChanged(() => IsPhase1);
            RaisePropertyChanged(() => IsPhase2);
            RaisePropertyChanged(() => IsPhase3);
            RaisePropertyChanged(() => HeaderTitle);
            RaisePropertyChanged(() => HeaderDescription);
            RaisePropertyChanged(() => IsHeaderCommandVisible);
            RaisePropertyChanged(() => IsInfoLabelVisible);
            //--Buttons
            RaisePropertyChanged(() => IsLeftButtonVisible);
            RaisePropertyChanged(() => IsCenterButtonVisible);
            RaisePropertyChanged(() => IsRightButtonVisible);
            RaisePropertyChanged(() => IsLeftButtonEnabled);
            RaisePropertyChanged(() => IsCenterButtonEnabled);
            RaisePropertyChanged(() => IsRightButtonEnabled);
            RaisePropertyChanged(() => LeftButtonText);
            RaisePropertyChanged(() => CenterButtonText);
            RaisePropertyChanged(() => RightButtonText);       
        }

        #region Controller Methods...

        /// <summary>
        /// Resets the action list of every controller, selected or not.
        /// </summary>
        private void ActionListReInitialize()
        {
            foreach(var ctrl in PhControllersVm.Controllers)
            {
                ctrl.InitializeActionList();
            }
        }

        /// <summary>
        /// Resets only the selected controllers, leaving the others untouched.
        /// </summary>
        private void ActionListResetAllControllerSelected()
        {
            foreach (var ctrl in PhControllersVm.SelectedControllers)
            {
                ctrl.InitializeActionList();
            }
        }

        /// <summary>
        /// For each selected controller, actions are taken in ascending Priority and added
        /// according to their type. The factory-reset flag is reset per controller. For example,
        /// with a known password "abc" and a chosen password "abc", SetAdminPassword is skipped
        /// unless ResetToFactoryDefault was added earlier in that controller's order.
        /// </summary>
        private void ActionListSetActionsOnControllerSelected()
        {
            bool resetToFactoryDefaultSet = false;
            foreach (var ctrl in PhControllersVm.SelectedControllers)
            {
                resetToFactoryDefaultSet = false;
                foreach (ActionVM action in PhActionsVm.SelectedActions.OrderBy(x=>x.Priority).ToList())
                {
                    switch (action.ActionType)
                    {
                        case MucotaActionModel.ActionTypes.ResetToFactoryDefault:
                            resetToFactoryDefaultSet = true;
                            ctrl.AddAction(action);
                            break;

                        case MucotaActionModel.ActionTypes.SetAdminPassword:
                            if (ctrl.KnownAdminPassword != PhActionsVm.AdminPwd || (resetToFactoryDefaultSet && PhActionsVm.AdminPwd != ""))
                            {
                                ctrl.AddAction(action);
                            }
                            //else action is not required
                            break;

                        // Added only when the controller reports newer firmware available.
                        case MucotaActionModel.ActionTypes.UpgradeFw:
                            if (ctrl.IsNewFwVersionAvailable)
                            {
                                ctrl.AddAction(action);
                            }
                            break;

                        // Added only for the DaliEcoRtcBt controller type.
                        case MucotaActionModel.ActionTypes.SynchronizeRTC:
                            if (ctrl.ControllerType == ControllerTypes.DaliEcoRtcBt)
                            {
                                ctrl.AddAction(action);
                            }
                            break;

                        // This type and any type not listed above are always added.
                        case MucotaActionModel.ActionTypes.UseColorTempInfoOfDrivers:
                        default:
                            ctrl.AddAction(action);
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// Delegates to each selected controller. Unselected controllers keep their action lists.
        /// </summary>
        public void RemoveAllActionsExecutedAndDone()
        {
            foreach (var ctrl in PhControllersVm.SelectedControllers)
            {
                ctrl.RemoveAllActionsExecutedAndDone();
            }
        }

        #endregion

        #endregion End...
    }
}
