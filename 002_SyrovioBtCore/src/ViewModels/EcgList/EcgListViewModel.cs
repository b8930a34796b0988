/*
 * Drives the grouping screen by polling the controller's grouping state machine and mapping each
 * state onto one of three panels: info, discovering and ECG list. GroupingPage_StateTaskUpdate is
 * the central loop. It starts from the constructor and runs again after grouping is enabled or
 * disabled. Each pass refreshes the status, raises UI notifications and decides by state whether
 * to wait and poll again or stop. When grouping becomes active it builds one EcgListItemViewModel
 * per actuator. Tapping a row makes the lamp identify itself for a while, guarded by a static
 * cancellation source that the next tap or a suspend cancels.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.EcgList
{
    [Permission(AppType.Config)]
    public class EcgListViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Static, so it is shared by all instances; every constructor replaces it.
        /// </summary>
        private static CancellationTokenSource _tokenSource;
        /// <summary>
        /// While false the search text shows 0 devices; the loop clears it in WaitAddressing and
        /// sets it again in Addressing.
        /// </summary>
        private bool _ecgsCounterEnabled;
        /// <summary>
        /// False until the state loop first runs, which keeps every panel and the activate button
        /// hidden.
        /// </summary>
        private bool _showInterface;
        /// <summary>
        /// Marks an addressing run whose end message is still due; ShowMessageEndAddressing clears
        /// it, so the message appears once per run.
        /// </summary>
        private bool _addressingInProgress;

        public ObservableCollection<EcgListItemViewModel> ECGs { get; set; }


        /// <summary>
        /// Info for GroupingNotActive or WaitReset, discovering for WaitAddressing or Addressing,
        /// and list for GroupingActive or Discovery; Init and Unknown show none of them.
        /// </summary>
        public bool IsInfoPageVisible
        {
            get
            {
                return _showInterface
                       && (ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.GroupingNotActive
                           || ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.WaitReset);
            }
        }
        public bool IsDiscoveringPageVisible
        {
            get
            {
                return _showInterface
                       && (ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.WaitAddressing
                           || ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.Addressing);
            }
        }
        public bool IsEcgsPageVisible
        {
            get
            {
                return _showInterface
                       && (ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.GroupingActive
                           || ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.Discovery);
            }
        }
        public string ActivateButtonText
        {
            get
            {
                // Returns the activate text only on the info page and the stop-searching text in
                // every other case.
                if (IsInfoPageVisible)
                    return AppResources.Grouping_CmdActivate;
                else if (IsDiscoveringPageVisible)
                    return AppResources.Grouping_CmdStopSearching;
                else
                    return AppResources.Grouping_CmdStopSearching;
            }
        }
        public bool IsActivateButtonVisible
        {
            get
            {
                return _showInterface 
                       && (IsInfoPageVisible || IsDiscoveringPageVisible);
            }
        }
        public double GroupProgressValue => ActiveController.EcgDevicesManager.AddressingProgress;
        /// <summary>
        /// Progress is a percentage but the bar needs 0 to 1: 45 gives 0.45 and the text "45%".
        /// </summary>
        public double GroupProgressValueBar => ((double)GroupProgressValue / 100.0);
        public string GroupProgressValueText => string.Format("{0}%", GroupProgressValue);
        public string GroupProgressDescrText => 
            string.Format(AppResources.Grouping_Search, 
                          _ecgsCounterEnabled ? ActiveController.EcgDevicesManager.AddressedDevicesCounter : 0);

        private bool _isEcgListRefreshing;
        public bool IsEcgListRefreshing
        {
            get { return _isEcgListRefreshing; }
            set
            {
                // Skips the notification when the value is unchanged.
                if (_isEcgListRefreshing == value) return;
                _isEcgListRefreshing = value;

                RaisePropertyChanged(() => IsEcgListRefreshing);
            }
        }
        public bool NoEcgAvailable
        {
            get
            {
                // True only on the list page when the controller counts no addressed devices.
                return IsEcgsPageVisible
                       && !(ActiveController.EcgDevicesManager.AddressedDevicesCounter > 0);
            }
        }



        // Identify lamp
        private readonly IdentifyV2CharacteristicHandler _identifyV2;

        public EcgListViewModel()
        {
            _tokenSource = new CancellationTokenSource();
            _ecgsCounterEnabled = true;
            _showInterface = false;
            _identifyV2 = (IdentifyV2CharacteristicHandler)ActiveController.IdentifyV2;

            
            Title = AppResources.Grouping_MnuMain;
            if (ActiveController != null)
            {
                ActiveController.DeviceGroup.ChangeRequest += DeviceGroupOnChangeRequest;
                // Drops any group request left pending from before the page opened.
                ActiveController.DeviceGroup.GroupRequest_Reset();
            }
            // Toggles the refresh indicator around a full reload of the list.
            RefreshEcgListCommand = new Command(async () =>
            {
                IsEcgListRefreshing = true;
                await RefreshEcgListAsync(true);
                IsEcgListRefreshing = false;
            });


            // The loop is not awaited; this continuation runs only if it faults, hiding the
            // loading overlay the loop showed and logging the exception.
            GroupingPage_StateTaskUpdate().ContinueWith(t =>
            {
                UserDialogs.HideLoading();
                Logger.Current.Exception("GroupingPage_StateTaskUpdate", t.Exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Re-evaluates every row's button state and new flag whenever the shared DeviceGroup
        /// changes.
        /// </summary>
        private void DeviceGroupOnChangeRequest(object sender, EventArgs e)
        {
            if (ECGs != null)
            {
                foreach (var ecg in ECGs)
                {
                    ecg.UpdateProperty();
                }
            }
        }

        private void ECGs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => ECGs);
        }

        /// <summary>
        /// Cancels a running identify wait and stops identification on all devices before the base
        /// suspend.
        /// </summary>
        public override async void Suspended()
        {
            _tokenSource.Cancel();
            await _identifyV2.StopAllFieldDevicesAsync();
            base.Suspended();
        }

        /// <summary>
        /// Cancels any earlier identify wait and stops all identification. When SelectItem is set,
        /// it marks the row, waits 1 s, then starts identification with 255 and waits for the time
        /// MeasureConverter gives for 255 or until cancelled. The row is deselected at the end, and
        /// a failed stop or start only shows an alert.
        /// </summary>
        public async Task OnDeviceListItemClicked(EcgListItemViewModel ecgListItem, bool SelectItem)
        {
            _tokenSource.Cancel();
            if (!await _identifyV2.StopAllFieldDevicesAsync())
            {
                UserDialogs.Alert(AppResources.Grouping_IdentifyError + ecgListItem.EcgName);
            }
            if (SelectItem)
            {
                // A cancelled source cannot be reset, so a fresh one is needed for this wait.
                _tokenSource = new CancellationTokenSource();
                ecgListItem.IsSelected = true;
                await Task.Delay(1000);
                if (!await _identifyV2.StartFieldDeviceAsync(FieldDeviceType.Actuator, (byte)ecgListItem.Ecg.Id, 255))
                {
                    UserDialogs.Alert(AppResources.Grouping_IdentifyError + ecgListItem.EcgName);
                }
                try
                {
                    // Cancellation by the next tap or by Suspended ends the wait early, and any
                    // exception from the delay is swallowed so the row still deselects.
                    await Task.Delay(MeasureConverter.TimeInMs(255), _tokenSource.Token);
                }
                catch (TaskCanceledException) { }
                catch (Exception)
                {
                }
            }
            // Also runs when SelectItem is false, which only stops identification and clears the
            // mark.
            ecgListItem.IsSelected = false;

        }

        private ICommand _groupingButtonCommand;
        private ICommand _showEcgsOptionsCommand;
        public ICommand GroupingButtonCommand => _groupingButtonCommand ?? (_groupingButtonCommand = new Command(GroupingButton));
        public ICommand ShowEcgsOptionsCommand => _showEcgsOptionsCommand ?? (_showEcgsOptionsCommand = new Command(ShowEcgsOptionsMnu));
        public ICommand RefreshEcgListCommand { get; }

        public async void GroupingButton()
        {
            try
            {
                // Only GroupingNotActive enables grouping; every other state, including Init and
                // Unknown, goes to the disable path.
                if (ActiveController.EcgDevicesManager.GroupingStateMachine == ControllerStateMachine.GroupingNotActive)
                {
                    await GroupingEnableAsync();
                }
                else
                {
                    await GroupingDisableAsync();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                // Because the method is async void, the rethrown exception is not returned to the
                // command caller.
                throw;
            }
        }

        private void ShowEcgsOptionsMnu()
        {            
            // Offers a single option that goes through the same confirmed disable as the grouping
            // button.
            var config = new ActionSheetConfig()
            {
                Title = AppResources.Options,
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Options = new System.Collections.Generic.List<ActionSheetOption>()
                        {
                            new ActionSheetOption(AppResources.Grouping_CmdDisable, async () => await GroupingDisableAsync())
                        }

            };
            UserDialogs.ActionSheet(config);
        }

        private async Task GroupingEnableAsync()
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait);
            await ActiveController.EcgDevicesManager.EnableGroupingMode();
            UserDialogs.HideLoading();

            // Re-runs the state loop with a forced read so the page follows the controller into
            // addressing.
            await GroupingPage_StateTaskUpdate(true);
            ActiveController.UpdateGroupDataInConfiguration();
        }

        private async Task GroupingDisableAsync()
        {
            // If the user declines, nothing is sent and the page stays as it is.
            if (await UserDialogs.ConfirmAsync(message: AppResources.Grouping_StoppingMsg, title: string.Empty,
                                               okText: AppResources.Yes, cancelText: AppResources.No))
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                try
                {
                    await ActiveController.EcgDevicesManager.DisableGroupingMode();
                    // Waits a second before the forced status read in the loop.
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    await GroupingPage_StateTaskUpdate(true);
                    ActiveController.UpdateGroupDataInConfiguration();
                }
                finally
                {
                    // Hides the overlay even if disabling or polling throws; the loop also shows
                    // and hides its own overlay.
                    UserDialogs.HideLoading();
                }
            }
        }

        private async Task RefreshEcgListAsync(bool forceRead = false)
        {
            // Exceptions are logged and swallowed so the refresh command can run again; IsBusy is
            // reset in finally. The list is always reloaded with a forced read.
            try
            {
                IsBusy = true;
                await PopulateECGsList(true);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("RefreshEcgListAsync", ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void RefreshUiProperties()
        {
            RaisePropertyChanged(() => IsInfoPageVisible);
            RaisePropertyChanged(() => IsDiscoveringPageVisible);

            RaisePropertyChanged(() => IsEcgsPageVisible);

            RaisePropertyChanged(() => ActivateButtonText);
            RaisePropertyChanged(() => IsActivateButtonVisible);

            // Progress values are raised only while the discovering panel is visible and the list
            // only while the list panel is, but visibility and NoEcgAvailable are raised on every
            // call.
            if (IsDiscoveringPageVisible)
            {
                RaisePropertyChanged(() => GroupProgressValue);
                RaisePropertyChanged(() => GroupProgressValueBar);
                RaisePropertyChanged(() => GroupProgressValueText);
                RaisePropertyChanged(() => GroupProgressDescrText);
            }

            if (IsEcgsPageVisible)
            {
                RaisePropertyChanged(() => ECGs);
            }

            RaisePropertyChanged(() => NoEcgAvailable);
        }

        private async Task PopulateECGsList(bool forceLoad = false)
        {
            // The old rows are about to be replaced, so any group request from them is cleared.
            ActiveController.DeviceGroup.GroupRequest_Reset();
            await ActiveController.EcgDevicesManager.UpdateActuatorsListAsync(forceLoad);
            var tempECGs = new ObservableCollection<EcgListItemViewModel>();
                foreach (var ecg in ActiveController.EcgDevicesManager.Actuators)
                {
                    tempECGs.Add(new EcgListItemViewModel(ecg));
                }
                // The collection is replaced as a whole rather than changed in place, so bindings
                // see it through the notification that follows.
                ECGs = new ObservableCollection<EcgListItemViewModel>(tempECGs);
                await RaisePropertyChanged(() => ECGs);

                // The handler is attached to each new collection.
                ECGs.CollectionChanged += ECGs_CollectionChanged;
        }

        private async Task ShowMessageEndAddressing()
        {
            // After a 150 ms pause the status is read with a forced refresh so the count in the
            // message is current.
            await Task.Delay(150);
            await ActiveController.EcgDevicesManager.UpdateGroupingStatusAsync(true);

            var ecgCount = ActiveController.EcgDevicesManager.AddressedDevicesCounter;
            await UserDialogs.AlertAsync(string.Format("{0} {1}", ecgCount, AppResources.Grouping_DiscoveringDescMsg),
                                         AppResources.Grouping_DiscoveringTitleMsg, AppResources.Ok);
            _addressingInProgress = false;
        }

        /// <summary>
        /// Each pass stores the old state, reads the status (forced after the first pass),
        /// refreshes the UI and acts on the new state. The loop stops in GroupingNotActive,
        /// GroupingActive or Unknown, after the Init retries, after the WaitReset timeout, or once
        /// the page is no longer shown in a polling state.
        /// </summary>
        public async Task GroupingPage_StateTaskUpdate(bool forceUpdate = false)
        {
            double tStartAddressing = 2;
            double tUpdateAddressing = 2;
            // Addressing budget in seconds, spent 2 s per pass, which gives 90 delayed passes.
            // Once it runs out no delay is added and the end message is not shown from that
            // branch.
            int timeOutAddressing = 180;
            int timeOutChangingStateMachine = 30;
            bool timeOutChangingStateMachine_enabled = false;
            DateTime timeOutChangingStateMachine_StartTime = DateTime.Now;
            int initCountDown = 2;
            // In Init the loop waits this long up to initCountDown times: with grouping enabled
            // that is two 40 s waits, otherwise two 2 s waits.
            int initTime = ActiveController.IsGroupingEnabled ? 40 : 2;

            bool TskUpdateEnabled = true;

            _showInterface = true;
            // Stays up until an Addressing pass hides it or the loop ends.
            UserDialogs.ShowLoading(AppResources.PleaseWait);

            while (TskUpdateEnabled)
            {
                var oldStateMachine = ActiveController.EcgDevicesManager.GroupingStateMachine;
                await ActiveController.EcgDevicesManager.UpdateGroupingStatusAsync(forceLoad: forceUpdate);
                RefreshUiProperties();

                // A state change stops the WaitReset timer, so its 30 s count starts fresh each
                // time that state is entered.
                if (oldStateMachine != ActiveController.EcgDevicesManager.GroupingStateMachine)
                {
                    timeOutChangingStateMachine_enabled = false;
                    timeOutChangingStateMachine_StartTime = DateTime.Now;
                }

                switch (ActiveController.EcgDevicesManager.GroupingStateMachine)
                {
                    case ControllerStateMachine.Init:
                        if (initCountDown > 0)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(initTime));
                            initCountDown--;
                            TskUpdateEnabled = IsShown;
                        }
                        else
                            TskUpdateEnabled = false;
                        break;
                    case ControllerStateMachine.GroupingNotActive:
                        TskUpdateEnabled = false;
                        break;
                    case ControllerStateMachine.WaitAddressing:
                        _addressingInProgress = true;
                        _ecgsCounterEnabled = false;
                        await Task.Delay(TimeSpan.FromSeconds(tStartAddressing));
                        TskUpdateEnabled = IsShown;
                        break;
                    case ControllerStateMachine.Addressing:
                        // The run is marked only while progress is below 100, so a later pass at
                        // 100 shows the end message once.
                        if (GroupProgressValue < 100)
                            _addressingInProgress = true;
                        UserDialogs.HideLoading();
                        _ecgsCounterEnabled = true;
                        if (timeOutAddressing > 0)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(tUpdateAddressing));
                            timeOutAddressing -= (int)tUpdateAddressing;
                        }

                        if (timeOutAddressing > 0 && _addressingInProgress && GroupProgressValue == 100)
                        {
                            await ShowMessageEndAddressing();
                        }
                        TskUpdateEnabled = IsShown;
                        break;
                    case ControllerStateMachine.GroupingActive:
                        // Addressing can finish between two polls, so the end message is also
                        // shown here before the list is built.
                        if (_addressingInProgress && GroupProgressValue == 100)
                        {
                            await ShowMessageEndAddressing();
                        }
                        await PopulateECGsList(false);
                        await RaisePropertyChanged(() => ECGs);
                        await Task.Delay(TimeSpan.FromSeconds(tUpdateAddressing));
                        // A single list load ends the loop; the list then refreshes only through
                        // the refresh command.
                        TskUpdateEnabled = false;
                        break;
                    case ControllerStateMachine.Discovery:
                        TskUpdateEnabled = IsShown;
                        break;
                    case ControllerStateMachine.WaitReset:
                        if (!timeOutChangingStateMachine_enabled)
                        {
                            // init timeout on entering state
                            timeOutChangingStateMachine_enabled = true;
                            timeOutChangingStateMachine_StartTime = DateTime.Now;
                        }

                        if (timeOutChangingStateMachine_enabled)
                        {
                            // If WaitReset lasts 30 s or more (for example, entered at 0 s and
                            // still present on a pass at 31 s), the loop stops, alerts the user
                            // and reboots the controller.
                            if ((DateTime.Now - timeOutChangingStateMachine_StartTime).TotalSeconds >= timeOutChangingStateMachine)
                            {
                                TskUpdateEnabled = false;
                                await UserDialogs.AlertAsync((AppResources.Grouping_ActionTimeOut ?? ""), AppResources.Ok);
                                await ActiveController.RebootAsync();
                                // This only leaves the switch; the loop ends because
                                // TskUpdateEnabled is already false.
                                break;
                            }
                        }
                        TskUpdateEnabled = IsShown;
                        break;
                    case ControllerStateMachine.Unknown:
                        TskUpdateEnabled = false;
                        break;
                    default:
                        // Any other state leaves TskUpdateEnabled as it was, so the loop keeps
                        // polling.
                        break;
                }
                // Only the first pass can use a cached status; every later pass forces a read.
                forceUpdate = true;
            }
            UserDialogs.HideLoading();
        }
    }
}
