/*
 * Runs a selected batch of actions on each chosen controller over direct secure BLE connections
 * and reports progress as text in a console. StartActionsExecutionAsync visits each selected
 * controller that has actions: it marks the controller On, runs each action through ExecuteAction
 * (which dispatches to one task method), sends Error or Success, and then disconnects. Every task
 * method connects and authenticates first, and that step replaces BleCtrl and the active
 * controller, so the ActiveController calls that follow depend on it. DirectMessage publishes each
 * console line as an event, and this class's own subscription appends it to DebugText; _tabLevel
 * is shared indentation state that each step sets before printing. One CancellationTokenSource is
 * created per run and is cancelled by setting CancelExecutionRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Mucota;
using SecureAuthentication = Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Prism.Events;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    /// <summary>
    /// Execution-phase view model; ParentVm must be assigned before a run, because several members
    /// use it without a null check.
    /// </summary>
    public class MucotaPhExecutionViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// StartActionsExecutionAsync assigns these in order: Started, then InExecution once the
        /// token source exists, then End or EndWithError when the loop finishes.
        /// </summary>
        public enum MucotaExecutionStates
        {
            ReadyToStart = 0,
            Started = 1,
            InExecution = 2,
            End = 3,
            EndWithError = 4,
        }

        protected readonly IBluetoothService BtService;
        protected readonly IKnownControllersDataStore KnownControllersDataStore;
        /// <summary>
        /// Drives the firmware transfer and supplies the upload fraction that
        /// OnNotifyUpgradeProgress prints.
        /// </summary>
        protected readonly IFirmwareUpdateService FwUpdateService;
        /// <summary>
        /// Console text; OnDirectControllerConnectionMessageAsync clears it, trims it and appends
        /// to it.
        /// </summary>
        private string _debugText;
        private bool _isTaskUpdateInExecution;
        private MucotaExecutionStates _mucotaExecutionState;
        /// <summary>
        /// Default indentation passed with each DirectMessage whose tab argument is -1: 0 for
        /// controller headers, 1 for action headers and results, 2 inside task methods, 3 during
        /// the firmware transfer.
        /// </summary>
        private int _tabLevel;


        /// <summary>
        /// Set directly at the start of each run, bypassing the setter, so a request from a
        /// previous run does not carry over and no notification is raised.
        /// </summary>
        private bool _cancelExecutionRequest;

        /// <summary>
        /// Setting this to true cancels the current run's token source, which stops token-aware
        /// waits such as the reboot countdown and the firmware transfer. The action loop also reads
        /// the flag itself to mark the remaining actions as Aborted.
        /// </summary>
        public bool CancelExecutionRequest
        {
            get => _cancelExecutionRequest;
            set
            {
                if (value == _cancelExecutionRequest)
                    return;

                _cancelExecutionRequest = value;
                // Only a change to true cancels; the token source is not recreated here, since
                // each run makes its own. The null-conditional covers the case where no run has
                // started yet.
                if (_cancelExecutionRequest)
                    _cancellationToken?.Cancel();
                RaisePropertyChanged(() => CancelExecutionRequest);
                ParentVm?.RaisePropertyChanged(nameof(MucotaViewModel.IsCenterButtonEnabled));
            }
        }

        /// <summary>
        /// Created fresh by each StartActionsExecutionAsync and passed to every connection, wait
        /// and transfer in that run.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationToken;
        


        /// <summary>
        /// When true, a controller whose action list holds a Failed or Aborted firmware upgrade is
        /// rebooted before its actions run; StartUploadOfOnlyFailedActionAsync sets it.
        /// </summary>
        public bool IsRetryStartActionsExecution;

        public MucotaViewModel ParentVm { get; set; }

        /// <summary>
        /// The setter calls ParentVm.UpdateFields unguarded, so ParentVm has to be set before the
        /// state changes.
        /// </summary>
        public MucotaExecutionStates MucotaExecutionState
        {
            get => _mucotaExecutionState;
            set
            {
                if (value == _mucotaExecutionState)
                    return;

                _mucotaExecutionState = value;
                ParentVm.UpdateFields();
            }
        }
        /// <summary>
        /// Replaced by each successful TryToConnectAndAuthenticateAsync; the reboot and
        /// factory-reset calls use it straight after that connection.
        /// </summary>
        public IBleController BleCtrl { get; set; }

        /// <summary>
        /// True for the length of a run; each change asks the parent to refresh its enabled
        /// controls.
        /// </summary>
        public bool IsTaskUpdateInExecution
        {
            get => _isTaskUpdateInExecution;
            set
            {
                if (value == _isTaskUpdateInExecution)
                    return;

                _isTaskUpdateInExecution = value;
                ParentVm.RefreshUiControls();
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, including the += appends in the message
        /// handler.
        /// </summary>
        public string DebugText
        {
            get => _debugText;
            set
            {
                _debugText = value;
                RaisePropertyChanged(() => DebugText);
            }
        }


        /// <summary>
        /// Subscribes to the direct-message event so that text published through DirectMessage
        /// comes back here and updates the console.
        /// </summary>
        public MucotaPhExecutionViewModel(IBluetoothService bleService, IKnownControllersDataStore knownControllersDataStore, IFirmwareUpdateService fwUpdateService)
        {
            BtService = bleService;
            KnownControllersDataStore = knownControllersDataStore;
            FwUpdateService = fwUpdateService;

            _debugText = "";
            IsRetryStartActionsExecution = false;
            
            // DirectMessage Event
            EventAggregator.Subscribe<DirectControllerConnectionMessageEvent, DebugMessage>(OnDirectControllerConnectionMessageAsync);

            // ParentVm is still unset at this point, so only the null-conditional parent call
            // inside RefreshUiControls keeps this from failing.
            RefreshUiControls();
        }



        private void RefreshUiControls()
        {
            RaisePropertyChanged(() => DebugText);

            // Aggiorna comandi abilitati
            ParentVm?.RefreshUiControls();
        }


        /// <summary>
        /// Nothing is shown unless the parent's console is enabled. A Cls command empties the text
        /// before the message is appended, and a BackRow command drops the last line first, so a
        /// caller can overwrite one line repeatedly. The message's tab value is not used here.
        /// </summary>
        private void OnDirectControllerConnectionMessageAsync(DebugMessage msg)
        {
            if (ParentVm.IsConsoleEnabled)
            {
                // Pulisce display
                if (msg.Command == DebugMessage.UiCommands.Cls)
                    DebugText = "";

                // Cancella riga
                if (msg.Command == DebugMessage.UiCommands.BackRow)
                {
                    // Example: "A\nWait 3s\n" trims to "A\nWait 3s"; the last '\n' is at index 1,
                    // so Remove(2) leaves "A\n", and the next message replaces the removed line.
                    // With no newline at all, LastIndexOf returns -1 and Remove(0) clears the
                    // whole text.
                    var txt = DebugText.TrimEnd('\n');
                    DebugText = txt.Remove(txt.LastIndexOf('\n') + 1);
                }

                // Aggiunge messaggio alla console
                DebugText += msg.Message;
            }
        }


        public async Task StartActionsExecutionAsync()
        {
            // Cls clears the console, so each run starts with only its own header.
            DirectMessage("* * *   Start   '" + AppResources.MucotaPhase3Title.ToUpper() + "'   * * *\n\n", DebugMessage.UiCommands.Cls, -1);

            IsTaskUpdateInExecution = true;
            MucotaExecutionState = MucotaExecutionStates.Started;
            _tabLevel = 0;
            var haveError = false;

            // Controllers without actions are skipped; if none remain, the loop does not run and
            // the state ends as End.
            var controllersList = ParentVm.PhControllersVm.SelectedControllers.Where(x => x.ActionList.Count > 0).ToList();

            var controllerNr = 0;
            var totController = controllersList.Count;
            var actionNr = 0;

            // The flag is reset and a new token source is made per run, so a previous cancellation
            // does not stop this one.
            _cancelExecutionRequest = false;
            _cancellationToken = new System.Threading.CancellationTokenSource();
            MucotaExecutionState = MucotaExecutionStates.InExecution;
            

            foreach (var controller in controllersList)
            {
                controllerNr++;
                _tabLevel = 0;
                DirectMessage($"Controller   {controller.Name}:            [{controllerNr} of {totController}]\n");

                _tabLevel = 1;
                // Makes sure a stored record exists, because ResetToFactoryDefaultTaskAsync loads
                // that record and writes to it without a null check.
                await CheckControllerInDataStore(controller);

                // The On status is sent through a full admin connection; its result is not
                // checked, so a failure here does not stop the actions.
                await SendMucotaCommandAsync(controller, MucotaState.States.On, _cancellationToken);

                actionNr = 1;

                // On a retry, a controller with a failed or aborted firmware upgrade is rebooted
                // first; the reboot result is not checked.
                if (IsRetryStartActionsExecution)
                {
                    if (controller.ActionList.Any(x =>
                        x.ActionType == MucotaActionModel.ActionTypes.UpgradeFw &&
                        (x.Result == MucotaActionModel.ActionResults.Failed ||
                         x.Result == MucotaActionModel.ActionResults.Aborted)))
                    {
                        await RebootCommandAsync(controller, _cancellationToken);
                    }
                }

                // Once cancellation is requested, each remaining action is marked Completed and
                // Aborted without running, and the run counts as having an error.
                foreach (var action in controller.ActionList)
                {
                    if (CancelExecutionRequest)
                    {
                        haveError = true;
                        action.State = MucotaActionModel.ActionStates.Completed;
                        action.Result = MucotaActionModel.ActionResults.Aborted;
                    }
                    else
                    {
                        if (!await ExecuteAction(controller, action, actionNr, _cancellationToken))
                            haveError = true;
                        // A cancelled token marks the run as errored even when the action itself
                        // returned true.
                        if (_cancellationToken.IsCancellationRequested)
                            haveError = true;
                        actionNr++;
                    }
                }

                _tabLevel = 1;
                // Only Failed results count here; cancellation is checked separately, and either
                // one sends the Error status instead of Success.
                var actionFailed = controller.ActionList.Any(x => x.Result == MucotaActionModel.ActionResults.Failed);
                if (actionFailed || _cancellationToken.IsCancellationRequested)
                    await SendMucotaCommandAsync(controller, MucotaState.States.Error, _cancellationToken);
                else
                    await SendMucotaCommandAsync(controller, MucotaState.States.Success, _cancellationToken);

                // Disconnects after the final status, and IsNewData flags the controller so its
                // shown data is refreshed.
                await DisconnectAsync(controller);
                controller.IsNewData = true;
                _tabLevel = 0;
                
                // On cancellation the loop stops after this controller, and later controllers keep
                // their current action states.
                if (_cancellationToken.IsCancellationRequested)
                {
                    DirectMessage("  =>  Controller  " + controller.Name + "   EXECUTION ABORTED!\n\n");
                    break;
                }

                if (actionFailed)
                {
                    DirectMessage("  =>  Controller  " + controller.Name + "   NOT COMPLETED!\n\n");
                }
                else
                {
                    DirectMessage("  =>  Controller  " + controller.Name + "   COMPLETED!\n\n");
                }

                // Pause before the next controller; it also runs after the last one.
                await Task.Delay(MeasureConverter.TimeInMs(3));
            }

            IsTaskUpdateInExecution = false;
            DirectMessage("* * *   End   '" + AppResources.MucotaPhase3Title.ToUpper() + "'   * * *\n");

            // haveError is true if any action returned false or cancellation was requested during
            // the run.
            MucotaExecutionState = haveError ? MucotaExecutionStates.EndWithError : MucotaExecutionStates.End;
        }

      
        
        

        /// <summary>
        /// Only a Yes answer acts. The setter cancels the token, and the short delay gives the
        /// running loop time to react before the abort is reported.
        /// </summary>
        public async Task CancelUpdateAsync()
        {
            if (await UserDialogs.ConfirmAsync(AppResources.MucotaAbortProcess, 
                    AppResources.MucotaMenuTitle, 
                    AppResources.Yes, 
                    AppResources.No))
            {
                CancelExecutionRequest = true;
                // Attende stop thread di upgrade
                await Task.Delay(MeasureConverter.TimeInMs(1));

                DirectMessage("\n   Execution Aborted\n\n");
                await UserDialogs.AlertAsync(AppResources.MucotaProcessAborted, null, AppResources.Ok);
            }
        }



        /// <summary>
        /// The parent first removes the actions that already succeeded; the normal loop then runs
        /// what is left, with the reboot-before-retry rule turned on.
        /// </summary>
        public async Task StartUploadOfOnlyFailedActionAsync()
        {
            ParentVm.RemoveAllActionsExecutedAndDone();
            IsRetryStartActionsExecution = true;
            await StartActionsExecutionAsync();
        }

        /// <summary>
        /// Marks the action InExecution, dispatches on its type, and records Done or Failed from
        /// the returned bool. A type with no case leaves the result false and the name empty, so it
        /// is recorded as Failed.
        /// </summary>
        public async Task<bool> ExecuteAction(MucotaControllerViewModel controller, MucotaActionModel act, int actionNr, System.Threading.CancellationTokenSource cancellationToken)
        {
            var actionResult = false;
            var actionName = "";

            controller.SetCurrentAction(act);
            controller.CurrentAction.State = MucotaActionModel.ActionStates.InExecution;

            _tabLevel = 1;
            switch (act.ActionType)
            {
                case MucotaActionModel.ActionTypes.ResetToFactoryDefault:
                    actionName = "Reset to factory default";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await ResetToFactoryDefaultTaskAsync(controller, cancellationToken);
                    break;

                case MucotaActionModel.ActionTypes.SetAdminPassword:
                    // An empty admin password is labelled "Reset", any other value "Set"; the same
                    // value is passed on to the task.
                    actionName = (ParentVm.PhActionsVm.AdminPwd == "" ? "Reset" : "Set") + " admin password";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await SetAdminPasswordTaskAsync(controller, ParentVm.PhActionsVm.AdminPwd, cancellationToken);
                    break;

                case MucotaActionModel.ActionTypes.SetUserPassword:
                    actionName = (ParentVm.PhActionsVm.UserPwd == "" ? "Reset" : "Set") + " user password";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await SetUserPasswordTaskAsync(controller, ParentVm.PhActionsVm.UserPwd, cancellationToken);
                    break;

                case MucotaActionModel.ActionTypes.UpgradeFw:
                    actionName = "Firmware upgrade";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await FwUpgradeTaskAsync(controller, cancellationToken);
                    break;

                case MucotaActionModel.ActionTypes.SynchronizeRTC:
                    actionName = "Synchronize RTC";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await SynchronizeRtcTaskAsync(controller, cancellationToken);
                    break;

                case MucotaActionModel.ActionTypes.UploadConfigurations:
                    actionName = "Upload configuration";
                    DirectMessage($"{actionNr}. {actionName}:\n");
                    actionResult = await UploadConfigurationTaskAsync(controller, cancellationToken);
                    break;
            }

            // State and result are written even after a failed or cancelled task, so every action
            // that was run ends Completed.
            controller.CurrentAction.State = MucotaActionModel.ActionStates.Completed;
            controller.CurrentAction.Result = actionResult ? MucotaActionModel.ActionResults.Done : MucotaActionModel.ActionResults.Failed;
            _tabLevel = 1;
            DirectMessage("  => " + actionName + " ... " + (actionResult ? "DONE" : "FAILED") + "\n");

            return actionResult;
        }

        /// <summary>
        /// Admin connection, reboot, then a countdown of up to 50 seconds that cancellation can cut
        /// short; returns false only when the connection fails.
        /// </summary>
        public async Task<bool> RebootCommandAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken)
        {
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                await BleCtrl.RebootAsync();
                await WaitRebootTime(50, cancellationToken);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the controller, then clears the admin password both in memory and in the stored
        /// record, so later connections authenticate with an empty password. The stored record is
        /// assumed to exist, which CheckControllerInDataStore ensures.
        /// </summary>
        public async Task<bool> ResetToFactoryDefaultTaskAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken)
        {
            _tabLevel = 2;
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                await BleCtrl.ResetControllerToFactoryDefaults();
                ControllerInfo ki = await controller.KnownControllersDataStore.LoadControllerByIdNumberAsync(controller.Device.Id);
                controller.KnownAdminPassword = "";
                ki.AdminPassword = "";
                await controller.KnownControllersDataStore.SaveOrUpdateAsync(ki);
                controller.IsNewData = true;
                await WaitRebootTime(50, cancellationToken);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the new admin password while authenticated with the old one, disconnects, and
        /// reconnects with the new one to prove it took effect. Only then is it saved to the store;
        /// the result is true only when both the controller and the store were updated.
        /// </summary>
        public async Task<bool> SetAdminPasswordTaskAsync(MucotaControllerViewModel controller, string pwd, System.Threading.CancellationTokenSource cancellationToken)
        {
            var isPwdSettedOnController = false;
            var isPwdSettedOnLocalDB = false;
            _tabLevel = 2;
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                DirectMessage("Set admin password\n");
                var apwdParam = new ControllerCommunication.BleParameters.ControllerInfo.AdminPasswordParameter(controller.PcsHandler);
                // A null password is written as an empty string, which also makes the stored value
                // empty.
                if (pwd == null)
                    pwd = string.Empty;
                if (await apwdParam.SetAsync(pwd))
                {
                    DirectMessage("Check new password authentication\n");
                    if (await DisconnectAsync(controller))
                    {
                        await Task.Delay(200);
                        // TryToConnectAndAuthenticateAsync falls back to KnownAdminPassword when
                        // no password is given, so this must be updated before the check
                        // connection.
                        controller.KnownAdminPassword = pwd;
                        if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
                        {
                            isPwdSettedOnController = true;
                            var ki = await controller.KnownControllersDataStore.LoadControllerByIdNumberAsync(controller.Device.Id);
                            if (ki == null)
                            {
                                ki = new ControllerInfo
                                {
                                    Id = controller.Device.Id,
                                    Type = controller.ControllerType,
                                    Name = controller.Name,
                                    UserName = controller.CustomName,
                                    FwVersion = controller.FwVersion.ToVersion().ToString()
                                };
                            }

                            ki.AdminPassword = pwd;
                            await controller.KnownControllersDataStore.SaveOrUpdateAsync(ki);
                            isPwdSettedOnLocalDB = true;
                            controller.IsNewData = true;
                        }
                    }

                    // Non-short-circuit &; both flags are already set, so this is true only when
                    // the verification connection and the save both succeeded.
                    return isPwdSettedOnController & isPwdSettedOnLocalDB;
                }
            }

            return false;
        }

        /// <summary>
        /// The write needs an admin session. Verification then connects as User with the new
        /// password passed explicitly, so KnownAdminPassword stays unchanged.
        /// </summary>
        public async Task<bool> SetUserPasswordTaskAsync(MucotaControllerViewModel controller, string pwd, System.Threading.CancellationTokenSource cancellationToken)
        {
            var isPwdSettedOnController = false;
            var isPwdSettedOnLocalDB = false;
            _tabLevel = 2;
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                DirectMessage("Set user password\n");
                var apwdParam = new ControllerCommunication.BleParameters.ControllerInfo.UserPasswordParameter(controller.PcsHandler);
                if (pwd == null)
                    pwd = string.Empty;
                if (await apwdParam.SetAsync(pwd))
                {
                    DirectMessage("Check new password authentication\n");
                    if (await controller.BtService.DirectDisconnectionAsync(controller.Device))
                    {
                        await Task.Delay(200);
                        if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.User, pwd))
                        {
                            isPwdSettedOnController = true;
                            var ki = await controller.KnownControllersDataStore.LoadControllerByIdNumberAsync(controller.Device.Id);
                            if (ki == null)
                            {
                                ki = new ControllerInfo
                                {
                                    Id = controller.Device.Id,
                                    Type = controller.ControllerType,
                                    Name = controller.Name,
                                    UserName = controller.CustomName,
                                    FwVersion = controller.FwVersion.ToVersion().ToString()
                                };
                            }

                            ki.UserPassword = pwd;
                            await controller.KnownControllersDataStore.SaveOrUpdateAsync(ki);
                            isPwdSettedOnLocalDB = true;
                            controller.IsNewData = true;
                        }
                    }

                    return isPwdSettedOnController & isPwdSettedOnLocalDB;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true at once when no newer firmware is available. Otherwise it transfers, waits
        /// for the reboot, reconnects, and reads the version back; success means the refreshed
        /// version no longer reports an update as available.
        /// </summary>
        public async Task<bool> FwUpgradeTaskAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken)
        {
            var result = false;
            _tabLevel = 2;
            if (controller.IsNewFwVersionAvailable)
            {
                if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
                {
                    var dtStart = DateTime.Now;
                    // Progress handlers are active only between these two calls, so their console
                    // lines appear only during this transfer.
                    NotifyUpgradeProgress(true);
                    _tabLevel = 3;
                    // The transfer's own outcome is not inspected; success is judged only by the
                    // version read afterwards.
                    await FwUpdateService.StartFirmwareTransferAsync(cancellationToken.Token, FirmwareUpdateService.FirmwareTypes.Controller);
                    NotifyUpgradeProgress(false);
                    _tabLevel = 2;
                    // BackRow replaces the last console line with the elapsed time, e.g. "Upgrade
                    // finished in 00:01:23.4".
                    DirectMessage(String.Format("Upgrade finished in {0:hh\\:mm\\:ss\\.f}\n", (DateTime.Now - dtStart)), DebugMessage.UiCommands.BackRow);

                    await WaitRebootTime(50, cancellationToken);

                    if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
                    {
                        DirectMessage("Check controller version\n");
                        // Reads the version through ActiveController, which the reconnect just
                        // set, and copies it onto the controller model.
                        await ActiveController.ControllerInfo.GetVersionParameter((set) => set.FwVersion).GetAsync(true);
                        controller.FwVersion = ActiveController.FwVersion;
                        
                        result = !controller.IsNewFwVersionAvailable;
                        controller.IsNewData = true;
                    }
                }
            }
            else
                result = true;

            return result;
        }

        /// <summary>
        /// Applies the configuration of the profile selected in the actions phase, so a profile
        /// must be selected before this action runs.
        /// </summary>
        public async Task<bool> UploadConfigurationTaskAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken)
        {
            var result = false;
            _tabLevel = 2;
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                result = await ActiveController.ApplyConfigurationAsync(ParentVm.PhActionsVm.SelectedProfile.Configuration);
            }

            return result;
        }

        /// <summary>
        /// Runs a full RTC synchronization through the active controller set by the connection; the
        /// result is that call's return value.
        /// </summary>
        public async Task<bool> SynchronizeRtcTaskAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken)
        {
            var result = false;
            _tabLevel = 2;
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                result = await ActiveController.RtcManager.FullSynchronizationAsync(true);
            }

            return result;
        }

        /// <summary>
        /// Creates a minimal record with id, type, names and firmware version when the store has
        /// none; no passwords are written.
        /// </summary>
        private async Task CheckControllerInDataStore(MucotaControllerViewModel controller)
        {
            // Check Controller in Datastore ControllerInfo
            var knownController = await controller.KnownControllersDataStore.LoadControllerByIdNumberAsync(controller.Device.Id);
            if (knownController == null)
            {
                knownController = new ControllerInfo
                {
                    Id = controller.Device.Id,
                    Type = controller.ControllerType,
                    Name = controller.Name,
                    UserName = controller.CustomName,
                    FwVersion = controller.FwVersion.ToVersion().ToString()
                };
                await controller.KnownControllersDataStore.SaveOrUpdateAsync(knownController);
            }
        }


        /// <summary>
        /// The password is chosen in this order: the explicit argument, then KnownAdminPassword,
        /// then "". This fallback also applies to a User login when no password is passed. On
        /// success it builds a new controller from the device and its stored record, makes it the
        /// active controller, and stores the PCS handler used by the parameter objects.
        /// </summary>
        protected async Task<bool> TryToConnectAndAuthenticateAsync(MucotaControllerViewModel controller, System.Threading.CancellationTokenSource cancellationToken, SecureAuthentication.UserType userType = SecureAuthentication.UserType.Admin, string password = null)
        {
            // Example: the admin tasks pass no password and so use KnownAdminPassword;
            // SetUserPasswordTaskAsync passes the new user password, which wins.
            var pwd = password ?? controller.KnownAdminPassword ?? "";

            // Direct connection to ble device with secure authentication
            controller.IsConnected = false;

            (bool pcsResult, IPcsParameterHandler pcsHandler) = await controller.BtService.DirectSecureConnectionAsync(controller.Device, pwd, cancellationToken, userType);
            if (pcsResult)
            {
                var knownController = await controller.KnownControllersDataStore.LoadControllerByIdNumberAsync(controller.Device.Id);
                BleCtrl = await BleControllerManager.ControllerFactory.CreateController(controller.Device, knownController);

                await BleControllerManager.SetActiveController(BleCtrl);

                controller.PcsHandler = pcsHandler;
                controller.IsConnected = true;
                return true;
            }

            // Indented by whatever _tabLevel the calling step last set.
            DirectMessage("   ...  Connection Failed\n");

            return false;
        }

        /// <summary>
        /// IsConnected becomes the inverse of the disconnect result, so a failed disconnect leaves
        /// the controller marked as connected.
        /// </summary>
        protected async Task<bool> DisconnectAsync(MucotaControllerViewModel controller)
        {
            bool resultDisconnectDevice = await controller.BtService.DirectDisconnectionAsync(controller.Device);
            controller.IsConnected = !resultDisconnectDevice;
            return resultDisconnectDevice;
        }

        /// <summary>
        /// Opens a new admin connection for each status (On, Error, Success) and returns the result
        /// of writing the state parameter.
        /// </summary>
        protected async Task<bool> SendMucotaCommandAsync(MucotaControllerViewModel controller, MucotaState.States state, System.Threading.CancellationTokenSource cancellationToken)
        {
            if (await TryToConnectAndAuthenticateAsync(controller, cancellationToken, SecureAuthentication.UserType.Admin))
            {
                var muParam = new MucotaState(controller.PcsHandler) { State = state };
                return await muParam.SetAsync();
            }

            return false;
        }
        /// <summary>
        /// Prints a countdown that rewrites one console line each second until `time` seconds of
        /// wall-clock time have passed. With a time of 50, the header line is replaced by "… 50s",
        /// then "… 49s", and so on; cancellation ends the wait early. The final BackRow with empty
        /// text removes the countdown line entirely.
        /// </summary>
        private async Task WaitRebootTime(int time, System.Threading.CancellationTokenSource cancellationToken) // Wait msg
        {
            var msg = "Waiting controller reboot";
            DirectMessage(msg + "\n");
            var dt = DateTime.Now;
            var i = time;
            while (DateTime.Now < dt.AddSeconds(time))
            {
                DirectMessage($"{msg} {i}s\n", DebugMessage.UiCommands.BackRow);
                try
                {
                    await Task.Delay(1000, cancellationToken.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                i--;
            }
            DirectMessage("", DebugMessage.UiCommands.BackRow); // Cancella riga wait
        }



        public void DirectMessage(string msg, DebugMessage.UiCommands cmd = DebugMessage.UiCommands.None, int tab = -1)
        {
            // A tab of -1 means the current _tabLevel is used. The published message returns
            // through this class's own subscription and updates DebugText.
            var message = new DebugMessage(msg, cmd, tab == -1 ? _tabLevel : tab);
            EventAggregator.Publish<DirectControllerConnectionMessageEvent, DebugMessage>(message);
        }

        /// <summary>
        /// Subscribes the three transfer handlers on the UI thread when enable is true, and
        /// unsubscribes them when it is false; FwUpgradeTaskAsync calls it with true before the
        /// transfer and with false after.
        /// </summary>
        public void NotifyUpgradeProgress(bool enable)
        {
            if (enable)
            {
                EventAggregator.Subscribe<UpdateStartedEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeStart, ThreadOption.UIThread);
                EventAggregator.Subscribe<ProgressTickEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeProgress, ThreadOption.UIThread);
                EventAggregator.Subscribe<UpdateFinishedEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeEnd, ThreadOption.UIThread);
            }
            else
            {
                EventAggregator.Unsubscribe<UpdateStartedEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeStart);
                EventAggregator.Unsubscribe<ProgressTickEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeProgress);
                EventAggregator.Unsubscribe<UpdateFinishedEvent, PackageTransmissionEventArgs>(OnNotifyUpgradeEnd);
            }
        }

        public void OnNotifyUpgradeStart(PackageTransmissionEventArgs args)
        {
            const string msg = "Start upgrade\n";
            DirectMessage(msg, DebugMessage.UiCommands.None, _tabLevel);
        }

        /// <summary>
        /// Removes the previous line (at first, "Start upgrade") and prints the fraction as a
        /// percentage; for example, 0.4237 becomes "Progress 42.4%".
        /// </summary>
        public void OnNotifyUpgradeProgress(PackageTransmissionEventArgs args)
        {
            DirectMessage("", DebugMessage.UiCommands.BackRow);
            
            string msg = $"Progress {FwUpdateService.FwDataToUpload.UploadProgress * 100:#,##0.0}%\n"; 
            DirectMessage(msg, DebugMessage.UiCommands.None, _tabLevel);
        }

        /// <summary>
        /// Replaces the last progress line; FwUpgradeTaskAsync later replaces this line with the
        /// timed summary.
        /// </summary>
        public void OnNotifyUpgradeEnd(PackageTransmissionEventArgs args)
        {
            DirectMessage("", DebugMessage.UiCommands.BackRow);

            const string msg = "Upgrade finished\n";
            DirectMessage(msg, DebugMessage.UiCommands.None, _tabLevel);
        }




    }
}
