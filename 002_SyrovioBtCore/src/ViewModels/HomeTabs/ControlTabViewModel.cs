/*
 * Drives a Bluetooth lighting controller's control tab: two sliders (light level and tunable-white
 * colour temperature), light toggle, group selection and renaming, scene creation, and starting or
 * stopping HCL and light regulation. Slider setters first write the value into the selected
 * group's model through StoreLightLevel or StoreColorTemperature, then queue the matching payload
 * on a ValueSampler that writes to the controller characteristic. Level notifications from the
 * controller come back through the event aggregator and go through the same Store methods, so
 * local edits and device reports share one set of group values. While a local change is being
 * sent, a notification lock discards incoming level reports, so the slider does not jump back to a
 * stale device value.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Commands;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using System;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;
using Prism.Events;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    [Permission(AppType.Control)]
    public class ControlTabViewModel : Common.ConnectionBaseViewModel
    {
        /// <summary>
        /// Writer for the plain light-level characteristic; InitializeSamplers creates it only for
        /// controllers without tunable white, so it stays null otherwise.
        /// </summary>
        private ValueSampler<byte> _lightLevelValueSampler;
        /// <summary>
        /// Writer for the combined light level and colour temperature characteristic;
        /// InitializeSamplers creates it only when tunable white is supported, and OnLevelsChanged
        /// ignores notifications while it is null.
        /// </summary>
        private ValueSampler<LevelsData> _levelValueSampler;
        /// <summary>
        /// Writer for light commands such as toggle and activate light regulation;
        /// InitializeSamplers creates it for every controller type.
        /// </summary>
        private ValueSampler<LightCommandExtended> _lightStateValueSampler;

        private bool _isLightSensorEnabled;

        /// <summary>
        /// Last levels read from or reported by the controller. Its CmdType decides how
        /// StoreLevelsData applies it, and OnControllerLightLevelChanged overwrites only its
        /// LightLevel, keeping the previous CmdType and Address.
        /// </summary>
        private LevelsData _levelData;
        private SliderType _currentSliderType;
        /// <summary>
        /// True from the moment a local level change is sent until the countdown elapses or
        /// LevelsDataNotificationLockCountDownStop runs; OnLevelsChanged drops every notification
        /// while it is set.
        /// </summary>
        private bool _isLevelsDataNotificationLocked;

        /// <summary>
        /// Only the most recently started countdown is kept here, so Stop can only cancel that one.
        /// </summary>
        private CountDown _levelsDataNotificationLockCountDown;

        public ControlTabViewModel()
            : base()
        {
            Title = AppResources.Control;

            _levelData = new LevelsData();

            EditGroupNameCommand = new Command(EditGroupNameAsync);

            // Both scene commands are resolved through the IoC container and re-evaluated when
            // ActiveController changes; IsSaveSceneVisible reads CanExecute from the non-groupcast
            // one.
            CreateSceneCommand = MvvmCross.Mvx.IoCProvider.IoCConstruct<CreateSceneCommand>().ObservesProperty(() => ActiveController);
            CreateSceneGroupcastCommand = MvvmCross.Mvx.IoCProvider.IoCConstruct<CreateSceneGroupcastCommand>().ObservesProperty(() => ActiveController);

            CreateSceneBaseCommand = new Command(CreateScene);

            SetNextControllerCommand = new Command(SetNextController);

            ToggleLightCommand = new Command(ToggleLight);
            TogglePirStateCommand = new Command(TogglePirState);

            GoToControllersListCommand = new Command(() => { this.ShowAsCleanViewModel<DiscoveryControllers.AvailableControllersListViewModel>(null); });

            ToggleHclAndLightRegulationStateCommand = new Command(ToggleHclAndLightRegulationState);

            BtnGroupClickedCommand = new Command<string>(groupNum => BtnGroupClicked(groupNum));

            _isLevelsDataNotificationLocked = false;

            // Samplers need a connected ActiveController; when the tab is built offline they are
            // created later in OnActiveControllerConnectionStateChangedAsync.
            if (IsOnLine)
            {
                InitializeSamplers();
            }
        }



        #region view lifecycle methods

        /// <summary>
        /// Called whenever the parent master detail display this tab as current display.
        /// </summary>
        public override void Loaded()
        {
            base.Loaded();
            // Scene changes are delivered on the UI thread because the handler raises change
            // notifications for every property; the other handlers use the aggregator's default
            // thread.
            EventAggregator.Subscribe<SceneCollectionChangedEvent>(OnSceneCollectionChanged, ThreadOption.UIThread);

            EventAggregator.Subscribe<ForceUpdateEvent>(OnForceUpdateCommand);
            EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>((parameter) => OnParameterUpdated(parameter));
            EventAggregator.Subscribe<ControllerLevelsChangedEvent, LevelsData>((levelsData) => OnLevelsChanged(levelsData));
            EventAggregator.Subscribe<ControllerLightLevelChangedEvent, ControllerLightLevelChangedMessage>((message) => OnControllerLightLevelChanged(message));
            EventAggregator.Subscribe<LightRegulationStatusChangedEvent, PcsParameter>((_) => OnLightRegulationStatusChanged());
            EventAggregator.Subscribe<ControllerStatusChangedEvent, PcsParameter>((_) => OnControllerStatusChanged());
            EventAggregator.Subscribe<HclStatusChangedEvent, PcsParameter>((_) => OnHclStatusChanged());
            EventAggregator.Subscribe<TimerStatusChangedEvent, PcsParameter>((_) => OnTimerStatusChanged());
        }

        /// <summary>
        /// Called when the current page view is displayed.
        /// </summary>
        public async override void ViewAppeared()
        {
            // If device online, reload control values
            if (!IsOffline)
            {
                // The live data is loaded before the levels are read, so UpdateLevelsValueAsync
                // stores values that match the freshly loaded state.
                await ActiveController.LoadLiveDataPageFastAsync(true);
                await UpdateLevelsValueAsync();
            }

            // Runs even when offline, so the sliders hide and the status icons fall back to their
            // unknown states.
            RefreshUiProperties();

            // If an unstable firmware update is in progress, disconnect the controller (admin app only)
            if (ActiveController != null &&
                ActiveController.State == ControllerState.Online &&
                ActiveController.IsAnUnstableFwToUpdate &&
                Syrovio.IsAdminApp)
            {
                // Only an update already marked in progress leads to a disconnect;
                // OnForceUpdateCommand sets that state just before it opens the firmware update
                // view.
                switch (ActiveController.ForceUpgradeState)
                {
                    case ForceUpgradeStates.UpdateInProgress:
                        await BleControllerManager.DisconnectControllerAsync(ActiveController);
                        break;
                }
            }

            // Called last, after the awaited reads, so the base class sees the refreshed values.
            base.ViewAppeared();
        }
        #endregion

        #region public properties

        public bool IsHclDiagnosticStateShown
        {
            // All three conditions must hold; a null controller or HclManager makes the middle
            // test false instead of throwing.
            get { return IsHclSuppportedByController && ActiveController?.HclManager?.IsHclEnabled == true && IsAppShowedDiagnostic; }
        }

        public string HclDiagnosticStateIcon
        {
            get
            {
                return Utils.Utils.ConvertHclDiagnosticStatusToIconName(ActiveController.LiveData.ControllerHclState.GetHclForegroundStates());
            }
        }

        public int MaxTwLevel
        {
            // If there is no active controller the whole chain is null and the default range of
            // 2000 to 10000 is used for the colour temperature slider.
            get { return ActiveController?.Configuration.MaxTwLevel ?? 10000; }
        }

        public int MinTwLevel
        {
            get { return ActiveController?.Configuration.MinTwLevel ?? 2000; }
        }

        public LightRegulationState LightRegulationState
        {
            get { return ActiveController?.LiveData.LightRegulationStatus ?? LightRegulationState.UnknownState; }
        }


        public HclStates HclState
        {
            get { return ActiveController?.HclState ?? HclStates.UnknownState; }
        }

        public bool ControllerBusyStatus
        {
            get { return ActiveController?.ControllerIsBusy ?? false; }
        }

        public string HclAndLightRegulationStateIcon
        {
            get { return Utils.Utils.ConvertHclAndLightRegulationStateToIconName(HclState, LightRegulationState, HasLightSensor); }
        }

        public string ControllerStatusIcon
        {
            get { return Utils.Utils.ConvertControllerStatusToIconName(ControllerBusyStatus); }
        }
        /// <summary>
        /// Toggles between the two sliders: TemperatureLevel goes to LightLevel, and any other
        /// value, LightLevel included, goes to TemperatureLevel.
        /// </summary>
        public SliderType NextControlType
        {
            get
            {
                switch (CurrentSliderType)
                {
                    case SliderType.TemperatureLevel:
                        return SliderType.LightLevel;

                    default:
                        return SliderType.TemperatureLevel;
                };
            }
        }

        public bool IsSaveSceneVisible
        {
            get { return CreateSceneCommand.CanExecute(null); }
        }

        public bool IsTemperatureLevelSliderShown
        {
            get { return !IsOffline && CurrentSliderType == SliderType.TemperatureLevel; }
        }

        public bool IsLightLevelSliderShown
        {
            get { return !IsOffline && CurrentSliderType == SliderType.LightLevel; }
        }

        public bool IsOffline
        {
            get { return IsCurrentControllerOffline; }
        }

        public bool IsOnLine
        {
            get { return !IsOffline; }
        }

        public bool IsGroup1present
        {
            get { return ActiveController?.GroupsManager.IsGroupActive(GroupIdType.GroupId1) == true; }
        }

        public bool IsGroup2present
        {
            get { return ActiveController?.GroupsManager.IsGroupActive(GroupIdType.GroupId2) == true; }
        }

        public bool IsGroup3present
        {
            get { return ActiveController?.GroupsManager.IsGroupActive(GroupIdType.GroupId3) == true; }
        }

        public bool IsGroup4present
        {
            get { return ActiveController?.GroupsManager.IsGroupActive(GroupIdType.GroupId4) == true; }
        }

        public bool IsGroup1selected
        {
            get { return ActiveController?.GroupsManager.IsGroupSelected(GroupIdType.GroupId1) == true; }
        }

        public bool IsGroup2selected
        {
            get { return ActiveController?.GroupsManager.IsGroupSelected(GroupIdType.GroupId2) == true; }
        }

        public bool IsGroup3selected
        {
            get { return ActiveController?.GroupsManager.IsGroupSelected(GroupIdType.GroupId3) == true; }
        }

        public bool IsGroup4selected
        {
            get { return ActiveController?.GroupsManager.IsGroupSelected(GroupIdType.GroupId4) == true; }
        }

        public bool IsGroupAllselected
        {
            get { return ActiveController?.GroupsManager.IsGroupSelected(GroupIdType.GroupIdAll) == true; }
        }

        public SliderType CurrentSliderType
        {
            get { return _currentSliderType; }
            // Raises change notifications for every property, because slider visibility, the next
            // slider type and the shown levels all depend on this value.
            set
            {
                _currentSliderType = value;
                RaiseAllPropertiesChanged();
            }
        }

        public int LightIntensity
        {
            get { return (int)(ActiveController?.GroupsManager?.SelectedGroup?.LightLevel ?? 0); }
            set
            {
                // Skips equal values so that re-binding the slider to the current level does not
                // send a write to the controller.
                if (ActiveController == null || ActiveController.GroupsManager.SelectedGroup.LightLevel == value)
                    return;

                // The int is cast to byte, so the low eight bits are stored; a result of 255 is
                // skipped by StoreLightLevel, but ChangeLightLevel still runs and sends a value.
                StoreLightLevel((byte)value, ActiveController.GroupsManager.SelectedGroupId);
                ChangeLightLevel();
            }
        }

        public int TunableWhiteLevel
        {
            get { return (int)(ActiveController?.GroupsManager?.SelectedGroup?.ColorTemperature ?? 0); }
            set
            {
                // Same flow as LightIntensity: the value is cast to ushort and stored in the
                // selected group, then ChangeTunableWhite queues the write; a result of 65535 is
                // skipped by StoreColorTemperature.
                int colorTemperature = value;
                if (ActiveController == null || ActiveController.GroupsManager.SelectedGroup.ColorTemperature == colorTemperature)
                    return;

                StoreColorTemperature((ushort)colorTemperature, ActiveController.GroupsManager.SelectedGroupId);
                ChangeTunableWhite();
            }
        }

        public string SelectedGroupName
        {
            get
            {
                if (ActiveController == null)
                {
                    return string.Empty;
                }

                // Update "all" group name if required
                if (ActiveController?.GroupsManager.SelectedGroupId == GroupIdType.GroupIdAll)
                {
                    // The name of the all-groups entry is refreshed on every read, with false as
                    // the second argument, before it is looked up below.
                    ActiveController.GroupsManager.UpdateName(ActiveController.GroupsManager.SelectedGroupId, false);
                }

                // First throws when no group in GroupList has the selected id, so the group list
                // must always contain the selected group, the all-groups entry included.
                return ActiveController?.GroupsManager.GroupList.First(x => x.Id == ActiveController.GroupsManager.SelectedGroupId).Name ?? string.Empty;
            }
        }

        public bool IsHclAndLightSensorStateShown
        {
            get
            {
                // If device offline, hide HCL diagnostic
                if (IsCurrentControllerOffline)
                {
                    return false;
                }
                // If device is in demo mode, hide HCL diagnostic
                if (IsDemoMode)
                {
                    return false;
                }
                // When daylight regulation is off in the configuration or there is no light
                // sensor, the state is shown only if HCL is in a known, non-disabled state.
                // Example: with no sensor and HclState Disabled the property returns false.
                if (!ActiveController.Configuration.DayLightRegulation || !HasLightSensor)
                {
                    // If device not in LR supported and HCL supported, hide HCL diagnostic
                    if (HclState == HclStates.Disabled || HclState == HclStates.UnknownState)
                    {
                        return false;
                    }
                }
                // Hide status in core app when no state is known
                if (Syrovio.IsUserApp && LightRegulationState == LightRegulationState.UnknownState && HclState == HclStates.Disabled)
                {
                    // Example: a user app whose light regulation state is UnknownState and whose
                    // HCL is Disabled hides the status even when the check above let it through.
                    return false;
                }
                return true;
            }
        }

        public bool IsGroupingFeatShown
        {
            get
            {
                // Grouping controls appear only while the controller is online, supports grouping,
                // has grouping enabled and is not running addressing; a null controller fails the
                // inner checks.
                if (IsCurrentControllerOnline)
                {
                    if (ActiveController?.IsGroupingSupported == true)
                    {
                        if (ActiveController?.IsGroupingEnabled == true)
                        {
                            if (ActiveController?.IsAddressingRunning == false)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        public bool IsPirEnabled
        {
            // The getter always returns true, so the setter does not store anything; assigning
            // only raises the change notification.
            get { return true; }
            set { RaisePropertyChanged(nameof(IsPirEnabled)); }
        }

        public bool IsLightRegulationAvailable
        {
            // Reads ActiveController.Type directly, so it relies on an active controller being
            // present whenever IsCurrentControllerOffline is false.
            get { return !IsCurrentControllerOffline && ActiveController.Type != ControllerTypes.LuxEyeSwitch; }
        }

        #endregion public properties

        #region commands

        public System.Windows.Input.ICommand EditGroupNameCommand { get; }
        public System.Windows.Input.ICommand ToggleLightCommand { get; }
        public System.Windows.Input.ICommand TogglePirStateCommand { get; }
        public System.Windows.Input.ICommand GoToControllersListCommand { get; }
        public System.Windows.Input.ICommand CreateSceneGroupcastCommand { get; }
        public System.Windows.Input.ICommand CreateSceneCommand { get; }
        public System.Windows.Input.ICommand CreateSceneBaseCommand { get; }

        public System.Windows.Input.ICommand SetNextControllerCommand { get; }

        public System.Windows.Input.ICommand ToggleHclAndLightRegulationStateCommand { get; }

        public System.Windows.Input.ICommand BtnGroupClickedCommand { get; private set; }

        /// <summary>
        /// Renames only in the admin app and never the all-groups entry. Cancelling the prompt ends
        /// the method with nothing sent, while an empty or whitespace name only shows an alert.
        /// </summary>
        private async void EditGroupNameAsync()
        {
            if (Syrovio.IsAdminApp)
            {
                if (ActiveController.GroupsManager.SelectedGroupId != GroupIdType.GroupIdAll)
                {
                    // Clears any loading overlay still on screen before the prompt opens.
                    UserDialogs.HideLoading();
                    // The prompt title is formatted with the selected group id cast to byte, and
                    // the current name is pre-filled as the default text.
                    PromptResult result = await UserDialogs.PromptAsync(AppResources.Grouping_SetGroupNameDescription,
                                                            string.Format(AppResources.Grouping_SetGroupNameTitle, (byte)ActiveController.GroupsManager.SelectedGroupId),
                                                            AppResources.Save,
                                                            AppResources.Cancel,
                                                            this.SelectedGroupName,
                                                            inputType: Acr.UserDialogs.InputType.Name);

                    if (result.Ok)
                    {
                        if (String.IsNullOrWhiteSpace(result.Text))
                        {
                            await UserDialogs.AlertAsync(AppResources.Grouping_SetGroupNameEmptyErrMessage);
                        }
                        else
                        {
                            UserDialogs.ShowLoading(AppResources.PleaseWait);

                            // The local name is refreshed with UpdateName only when the controller
                            // accepts the new name; on failure the old name stays and an error
                            // alert is shown.
                            if (await ActiveController.GroupsManager.SetGroupNameAsync(ActiveController.GroupsManager.SelectedGroupId, result.Text))
                            {
                                await ActiveController.GroupsManager.UpdateName(ActiveController.GroupsManager.SelectedGroupId, true);
                            }
                            else
                            {
                                await UserDialogs.AlertAsync(AppResources.Grouping_SetGroupNameErrMessage);
                            }
                        }

                        // Raised on every confirmed prompt, including the empty-name path, and the
                        // overlay is hidden last so it stays up while the write is in progress.
                        await RaisePropertyChanged(nameof(SelectedGroupName));
                        UserDialogs.HideLoading();
                    }
                }
                else
                {
                    await UserDialogs.AlertAsync(AppResources.Grouping_SetGroupNameAllErrMessage);
                }
            }
        }

        private void SetNextController()
        {
            CurrentSliderType = NextControlType;
        }

        private void BtnGroupClicked(string btnIdentifier)
        {

            // The command parameter must be the group number as text; for example "2" parses to 2
            // and is cast to GroupIdType, while non-numeric text or a value above 255 throws
            // ArgumentException.
            if (!byte.TryParse(btnIdentifier, out byte selectedGroupId))
            {
                throw new ArgumentException();
            }

            // Selecting a group changes what LightIntensity, TunableWhiteLevel and
            // SelectedGroupName return, hence the refresh of both property sets below.
            ActiveController.GroupsManager.Select((GroupIdType)selectedGroupId);

            //Refresh UI

            RefreshUiControlsProperties();
            RefreshUiGroupingProperties();

        }
        #endregion

        #region Events handling

        /// <summary>
        /// Raises change notifications for the control, HCL and light regulation, and grouping
        /// properties, in that order.
        /// </summary>
        private void RefreshUiProperties()
        {
            RefreshUiControlsProperties();
            RefreshUiLrHclProperties();
            RefreshUiGroupingProperties();
        }

        private void RefreshUiControlsProperties()
        {
            this.RaisePropertyChanged("HasSwitch");
            this.RaisePropertyChanged("HasDimming");
            this.RaisePropertyChanged("HasTunableWhite");
            //if device doesn't support tunable white and current slider sis Temperature, switch to light slider
            if (!HasTunableWhite && CurrentSliderType == SliderType.TemperatureLevel)
            {
                // Switching via SetNextController sets CurrentSliderType, which raises every
                // property change, so the light slider shows instead of an unsupported temperature
                // slider.
                SetNextController();
            }
            this.RaisePropertyChanged("LightIntensity");
            this.RaisePropertyChanged("TunableWhiteLevel");

            this.RaisePropertyChanged("IsOffline");
            this.RaisePropertyChanged("IsOnLine");
            this.RaisePropertyChanged("IsLightLevelSliderShown");
            this.RaisePropertyChanged("IsTemperatureLevelSliderShown");
        }

        private void RefreshUiLrHclProperties()
        {
            this.RaisePropertyChanged("HclState");
            this.RaisePropertyChanged("HclAndLightRegulationStateIcon");
            this.RaisePropertyChanged("HclDiagnosticStateIcon");
            this.RaisePropertyChanged("IsHclAndLightSensorStateShown");
            this.RaisePropertyChanged("IsHclDiagnosticStateShown");
        }

        private void RefreshUiGroupingProperties()
        {
            this.RaisePropertyChanged("IsGroup1selected");
            this.RaisePropertyChanged("IsGroup2selected");
            this.RaisePropertyChanged("IsGroup3selected");
            this.RaisePropertyChanged("IsGroup4selected");
            this.RaisePropertyChanged("IsGroupAllselected");
            this.RaisePropertyChanged("SelectedGroupName");
            this.RaisePropertyChanged("IsGroupingFeatShown");
            this.RaisePropertyChanged("IsGroup1present");
            this.RaisePropertyChanged("IsGroup2present");
            this.RaisePropertyChanged("IsGroup3present");
            this.RaisePropertyChanged("IsGroup4present");
        }

        private void TogglePirState()
        {
            IsPirEnabled = !IsPirEnabled;
        }

        /// <summary>
        /// Update the light level value on device in realtime (as the user is scrolling continuously the trackbar).
        /// </summary>
        private void ChangeLightLevel()
        {
            try
            {
                // Writes only while connected; offline changes stay in the group model and are not
                // queued.
                if (!IsCurrentControllerOffline)
                {
                    SendLightLevelValue();
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(ChangeLightLevel));
            }
        }

        /// <summary>
        /// Update the tunable white value on device in realtime (as the user is scrolling continuously the trackbar).
        /// </summary>
        private async void ChangeTunableWhite()
        {
            try
            {
                if (!IsCurrentControllerOffline)
                {
                    LevelsDataNotificationLockCountDownStart();

                    // Outside demo mode the light level is sent as 255, the value that
                    // StoreLightLevel skips, together with the selected group's colour
                    // temperature.
                    LevelsData levelsData = CharacteristicPayloadBuilder.BuildLightLevelPayload(IsCurrentDeviceInDemoMode ? ActiveController.GroupsManager.SelectedGroup.LightLevel : (byte)255,
                                                                                                ActiveController.GroupsManager.SelectedGroup.ColorTemperature,
                                                                                                true, ActiveController.IsGroupingEnabled,
                                                                                                ActiveController.GroupsManager);

                    // The sampler created in InitializeSamplers performs the actual
                    // Levels.SetAsync call; this requires the tunable-white sampler to exist.
                    await _levelValueSampler.EnqueueWrite(levelsData);
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(ChangeTunableWhite));
            }
        }

        private async void LevelsDataNotificationLockCountDownStart()
        {
            // Set before the countdown starts so any notification already in flight is discarded
            // by OnLevelsChanged.
            _isLevelsDataNotificationLocked = true;

            // When the countdown ends, LevelsDataNotificationLockCountDownElapsed clears the lock;
            // each call replaces the stored countdown with a new one.
            _levelsDataNotificationLockCountDown = new CountDown(TimeSpan.FromTicks(DateTime.Now.AddSeconds(1).Ticks), null, LevelsDataNotificationLockCountDownElapsed);
            await _levelsDataNotificationLockCountDown.Start();
        }

        private void LevelsDataNotificationLockCountDownElapsed()
        {
            _isLevelsDataNotificationLocked = false;
        }

        private void LevelsDataNotificationLockCountDownStop()
        {
            // Cancels the current countdown, if any, and clears the lock at once instead of
            // waiting for it to elapse.
            _levelsDataNotificationLockCountDown?.Stop();
            LevelsDataNotificationLockCountDownElapsed();
        }

        /// <summary>
        /// Send command to device to start a type of lamp status.
        /// </summary>
        private async void ToggleLight()
        {
            try
            {
                if (!IsCurrentControllerOffline)
                {
                    // The toggle command is built from the grouping state, so it targets the
                    // selected group when grouping is enabled, as decided by
                    // CharacteristicPayloadBuilder.
                    LightCommandExtended lightCommandExtended = CharacteristicPayloadBuilder.BuildLightStatePayload(LightState.Toggle,
                                                                                                            ActiveController.IsGroupingEnabled,
                                                                                                            ActiveController.GroupsManager);

                    // Clearing the lock lets the levels the controller reports after the toggle be
                    // applied instead of discarded.
                    LevelsDataNotificationLockCountDownStop();
                    await _lightStateValueSampler.EnqueueWrite(lightCommandExtended);
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(ToggleLight));
            }
        }

        #region Parameter events

        /// <summary>
        /// Reacts to the controller reporting whether tunable-white ballasts are present.
        /// </summary>
        public override void OnTwPresentStatusChanged(PcsParameter parameter)
        {
            if (ActiveController == null)
                return;

            // If device doesn't support tunable white switch to light slider
            if (!ActiveController.HasAnyTunableWhiteBallast)
            {
                // The CurrentSliderType setter already raises every property change, so the method
                // can return here without the call below.
                CurrentSliderType = SliderType.LightLevel;
                return;
            }

            RaiseAllPropertiesChanged();
        }

        public override void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.OnLightSensorPresentChanged(obj);
            RefreshUiLrHclProperties();
        }

        /// <summary>
        /// Refreshes the current view on light regulation status change by device.
        /// </summary>
        private void OnLightRegulationStatusChanged()
        {
            RefreshUiLrHclProperties();
        }

        private void OnControllerStatusChanged()
        {
            this.RaisePropertyChanged("ControllerStatusIcon");
        }

        private void OnHclStatusChanged()
        {
            RefreshUiLrHclProperties();
        }

        private void OnTimerStatusChanged()
        {
        }

        /// <summary>
        /// Handles the configurations parameter changed event.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OnParameterUpdated(PcsParameter parameter)
        {
            try
            {
                ParameterMetaData parameterMetaData = parameter.ParameterMetaData;
                var propertyId = parameterMetaData.PropertyId;

                switch (parameterMetaData.TopicId)
                {
                    case TopicIds.ConfigurationParameterExtended:
                        // Only property 3 of the extended configuration topic affects this tab,
                        // and it feeds IsHclAndLightSensorStateShown.
                        if (propertyId == 3)
                        {
                            RaisePropertyChanged(nameof(IsHclAndLightSensorStateShown));
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OnParameterUpdated), ex);
            }
        }

        #endregion Parameter events

        protected override void OnActiveControllerConnectionStateChangedAsync(Messages.CurrentController.ControllerConnectionStateMessage controllerConnectionStateMessage)
        {

            // Any state other than Offline counts as connected here; the samplers are rebuilt on
            // each such change so they write to the current ActiveController.
            if (controllerConnectionStateMessage.ControllerState != ControllerState.Offline)
            {
                InitializeSamplers();
                // If device doesn't support tunable white switch to light slider
                if (!ActiveController.HasAnyTunableWhiteBallast)
                {
                    CurrentSliderType = SliderType.LightLevel;
                }
            }

            // Runs for every connection change, including going offline, so the sliders and icons
            // update before the base class handles the message.
            RefreshUiProperties();
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
        }

        private void OnSceneCollectionChanged()
        {
            RaiseAllPropertiesChanged();
        }
        #endregion

        #region Grouping

        public override void OnGroupingStateChanged(PcsParameter obj)
        {
            base.OnGroupingStateChanged(obj);
            RefreshUiGroupingProperties();
        }

        /// <summary>
        /// Handles the notification levels data received event.
        /// </summary>
        /// <param name="levelsData">The levels data.</param>
        private async void OnLevelsChanged(LevelsData levelsData)
        {

            // Controllers without tunable white never get a levels sampler, so their levels
            // notifications are ignored here and handled by OnControllerLightLevelChanged.
            if (_levelValueSampler == null || _lightStateValueSampler == null)
            {
                return;
            }

            // Drops reports that arrive while a local change is being sent, so an old device value
            // cannot overwrite the user's new slider position.
            if (_isLevelsDataNotificationLocked)
            {
                Logger.Current.Debug("OnLevelsChanged Notification-DISCARDED");
                return;
            }

            var logMessage = $"OnLevelsChanged Notification [CmdType: {levelsData.CmdType.ToString()}, " +
                    $"Address: {levelsData.Address}, " +
                    $"Dim: {levelsData.LightLevel}%, " +
                    $"CT: {levelsData.TwLevel:##,###}K ]";

            Logger.Current.Debug(logMessage);

            // The group model is updated even when the properties below are not raised, so the
            // value is current when they are next read.
            StoreLevelsData(levelsData);
            // While a write is still queued the slider is not refreshed, to avoid moving it under
            // the user's finger.
            if (!_levelValueSampler.IsWritePending)
            {
                await RaisePropertyChanged(nameof(TunableWhiteLevel));
                await RaisePropertyChanged(nameof(LightIntensity));
            }
            // Writes are resumed on both samplers after each accepted notification.
            _levelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }
        #endregion

        private async void OnForceUpdateCommand()
        {
            // Only a Request starts the update. The state is set to UpdateInProgress before the
            // modal opens, so a second ForceUpdateEvent does nothing, and ViewAppeared can later
            // see the same state.
            switch (ActiveController.ForceUpgradeState)
            {
                case ForceUpgradeStates.Request:
                    ActiveController.ForceUpgradeState = ForceUpgradeStates.UpdateInProgress;
                    await ShowModalViewModel<UpdateFirmwareViewModel>(new UpdateFirmwareViewModel.Parameter { ShouldStartUpdateImmediately = true });
                    break;

                case ForceUpgradeStates.None:
                case ForceUpgradeStates.UpdateInProgress:
                default:
                    break;
            }
        }

        private void CreateScene()
        {
            // Controllers that support grouping save scenes through the groupcast command; all
            // others use the plain scene command.
            if (ActiveController.IsGroupingSupported)
            {
                CreateSceneGroupcastCommand.Execute(null);
            }
            else
            {
                CreateSceneCommand.Execute(null);
            }
        }

        #region Direct light levels control over the BT LE device (slider or HCL)

        #region Data processors

        private void StoreLevelsData(LevelsData levelsData)
        {
            // Broadcast values apply to every group and groupcast values to the group whose id
            // equals Address; any other command type leaves the model unchanged.
            switch (levelsData.CmdType)
            {
                case FieldDeviceCmdType.Broadcast:
                    {
                        StoreLightLevel(levelsData.LightLevel, GroupIdType.GroupIdAll);
                        StoreColorTemperature(levelsData.TwLevel, GroupIdType.GroupIdAll);
                        break;
                    }
                case FieldDeviceCmdType.Groupcast:
                    {
                        // Address is cast straight to GroupIdType, so a groupcast address must
                        // match one of the group ids known to GroupsManager.
                        StoreLightLevel(levelsData.LightLevel, (GroupIdType)levelsData.Address);
                        StoreColorTemperature(levelsData.TwLevel, (GroupIdType)levelsData.Address);
                        break;
                    }
                default:
                    break;
            }
        }

        private void StoreLightLevel(byte lightLevel, GroupIdType groupId)
        {
            if (ActiveController == null)
                return;

            try
            {
                // 255 is treated as no value and nothing is stored, the same value
                // ChangeTunableWhite sends as its light level.
                if (lightLevel != 255)
                {
                    ActiveController.GroupsManager.GetGroupById(groupId).LightLevel = lightLevel;
                    // Writing the all-groups entry copies the level to groups 1 to 4; for example
                    // a broadcast level of 60 sets all five entries to 60. Writing a single group
                    // instead recomputes the all-groups level from the active groups.
                    if (groupId == GroupIdType.GroupIdAll)
                    {
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId1).LightLevel = lightLevel;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId2).LightLevel = lightLevel;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId3).LightLevel = lightLevel;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId4).LightLevel = lightLevel;
                    }
                    else
                    {
                        //Impact group all level
                        UpdateBroadcastGroupLightLevel();
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // A group missing from GetGroupById ends up here; the store is abandoned and the
                // error is tracked without being rethrown.
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(StoreLevelsData));
            }
        }

        private void StoreColorTemperature(ushort colorTemperature, GroupIdType groupId)
        {
            if (ActiveController == null)
                return;

            try
            {
                // 65535 is treated as no value and is skipped; SendLightLevelValue sends that
                // value when it only changes the light level.
                if (colorTemperature != 65535)
                {
                    // Same spreading rule as StoreLightLevel: all-groups writes are copied to
                    // groups 1 to 4, and single-group writes update the all-groups entry from the
                    // active groups.
                    ActiveController.GroupsManager.GetGroupById(groupId).ColorTemperature = colorTemperature;
                    if (groupId == GroupIdType.GroupIdAll)
                    {
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId1).ColorTemperature = colorTemperature;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId2).ColorTemperature = colorTemperature;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId3).ColorTemperature = colorTemperature;
                        ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupId4).ColorTemperature = colorTemperature;
                    }
                    else
                    {
                        //Impact group all temperature
                        UpdateBroadcastGroupColorTemperature();
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(StoreColorTemperature));
            }
        }

        private void UpdateBroadcastGroupLightLevel()
        {
            // The all-groups light level is taken from GetActiveGroupsMaxLightLevel, so it follows
            // the active groups after each single-group change.
            byte maxLightLevel = ActiveController.GroupsManager.GetActiveGroupsMaxLightLevel();
            ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupIdAll).LightLevel = maxLightLevel;
        }

        private void UpdateBroadcastGroupColorTemperature()
        {
            // Same as UpdateBroadcastGroupLightLevel but for colour temperature, using
            // GetActiveGroupsMaxColorTemperature.
            ushort maxColorTemperature = ActiveController.GroupsManager.GetActiveGroupsMaxColorTemperature();
            ActiveController.GroupsManager.GetGroupById(GroupIdType.GroupIdAll).ColorTemperature = maxColorTemperature;
        }

        #endregion

        private void InitializeSamplers()
        {
            // Only one of the two level samplers is created per call, so which one the handlers
            // can use depends on IsTunableWhiteSupported at connection time.
            if (IsTunableWhiteSupported)
            {
                _levelValueSampler = new ValueSampler<LevelsData>(ActiveController.Levels.SetAsync, 2000);
            }
            else
            {
                _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 2000);
            }

            // All three samplers are built with the same 2000 argument and bound to the current
            // ActiveController's characteristic setters.
            _lightStateValueSampler = new ValueSampler<LightCommandExtended>(ActiveController.LightCommand.SetAsync, 2000);

        }
        #endregion

        #region HCL & Light regulation section

        private void StopHclAndLightRegulation()
        {
            // No separate stop command is built; the selected group's current level is sent again
            // through SendLightLevelValue, with the same notification lock as a slider move.
            SendLightLevelValue();
        }

        private async void SendLightLevelValue()
        {
            // Locks level notifications before the write is queued, as ChangeTunableWhite does.
            LevelsDataNotificationLockCountDownStart();

            if (IsTunableWhiteSupported)
            {
                // With tunable white the colour temperature is sent as 65535 outside demo mode,
                // the value StoreColorTemperature skips, so only the light level is meant to
                // change; in demo mode the selected group's colour temperature is sent.
                LevelsData levelsData = CharacteristicPayloadBuilder.BuildLightLevelPayload(ActiveController.GroupsManager.SelectedGroup.LightLevel, IsCurrentDeviceInDemoMode ? ActiveController.GroupsManager.SelectedGroup.ColorTemperature : (ushort)65535, true, ActiveController.IsGroupingEnabled, ActiveController.GroupsManager);

                await _levelValueSampler.EnqueueWrite(levelsData);
            }
            else
            {
                // Without tunable white, LightIntensity is read back from the selected group and
                // cast to byte for the plain light-level characteristic.
                await _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
            }


        }

        private async void ResumeHclAndLightRegulation()
        {
            // Always a broadcast to address 0, whatever group is selected, so regulation is
            // resumed for the whole controller.
            LightCommandExtended lightCommandExtended = new LightCommandExtended
            {
                LightState = LightState.ActivateLightRegulation,
                CmdType = FieldDeviceCmdType.Broadcast,
                Address = 0
            };

            await _lightStateValueSampler.EnqueueWrite(lightCommandExtended);
        }

        private async void ToggleHclAndLightRegulationState()
        {
            // The HCL state picks the outer branch and the light regulation state the inner one.
            // Running states offer to stop, suspended states offer to resume, and calibration,
            // error and PIR test states only show an alert.
            switch (HclState)
            {
                case HclStates.UnknownState:
                case HclStates.Disabled:
                    // With HCL off or unknown the button acts on light regulation alone. Example:
                    // LightOffAndSuspended asks to start, and if the user confirms,
                    // ResumeHclAndLightRegulation broadcasts ActivateLightRegulation.
                    switch (LightRegulationState)
                    {
                        case LightRegulationState.UnknownState:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationUnknownState);
                            break;

                        case LightRegulationState.DisabledByUser:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationDisabledByUser);
                            break;

                        case LightRegulationState.LightOnAndRunning:
                            if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOnAndRunningDoYouWantToStop))
                            {
                                StopHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.LightOnAndSuspended:
                            if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOnAndSuspendedDoYouWantToStart))
                            {
                                ResumeHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.LightOffAndRunning:
                            if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOffAndRunningDoYouWantToStop))
                            {
                                StopHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.LightOffAndSuspended:
                            if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOffAndSuspendedDoYouWantToStart))
                            {
                                ResumeHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.CalibrationRunning:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationRunning);
                            break;

                        case LightRegulationState.Error:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationError);
                            break;

                        case LightRegulationState.PirTestMode:
                            await UserDialogs.AlertAsync(AppResources.PirTestMode);
                            break;

                        default:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationUnknownState);
                            break;
                    }
                    break;

                case HclStates.EnabledAndRunning:
                    // With HCL running, any light regulation state not listed below falls to
                    // default and asks to stop HCL; running regulation gets the combined stop
                    // message.
                    switch (LightRegulationState)
                    {
                        case LightRegulationState.UnknownState:
                        case LightRegulationState.DisabledByUser:
                        case LightRegulationState.LightOnAndSuspended:
                        case LightRegulationState.LightOffAndSuspended:
                        default:
                            if (await UserDialogs.ConfirmAsync(AppResources.HclRunningDoYouWantToStop))
                            {
                                StopHclAndLightRegulation();

                            }
                            break;

                        case LightRegulationState.LightOnAndRunning:
                        case LightRegulationState.LightOffAndRunning:
                            if (await UserDialogs.ConfirmAsync(AppResources.HclAndLightRegulationRunningDoYouWantToStop))
                            {
                                StopHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.CalibrationRunning:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationRunning);
                            break;

                        // An error is reported by light regulation. Without a light sensor it does
                        // not block HCL, so the user may still stop HCL; with a sensor only the
                        // error alert is shown.
                        case LightRegulationState.Error:
                            // If device doesn't have light sensor, HCL ON is authorized
                            if (HasLightSensor == false)
                            {
                                if (await UserDialogs.ConfirmAsync(AppResources.HclRunningDoYouWantToStop))
                                {
                                    StopHclAndLightRegulation();
                                }
                            }
                            else
                            {
                                await UserDialogs.AlertAsync(AppResources.LightRegulationError);
                            }
                            break;

                        case LightRegulationState.PirTestMode:
                            await UserDialogs.AlertAsync(AppResources.PirTestMode);
                            break;
                    }
                    break;

                case HclStates.EnabledAndSuspended:
                    // Mirror of the running branch, offering resume instead of stop; both
                    // suspended regulation states get the combined start message.
                    switch (LightRegulationState)
                    {
                        case LightRegulationState.UnknownState:
                        case LightRegulationState.DisabledByUser:
                        case LightRegulationState.LightOnAndRunning:
                        case LightRegulationState.LightOffAndRunning:
                        default:
                            if (await UserDialogs.ConfirmAsync(AppResources.HclSuspendedDoYouWantToStart))
                            {
                                ResumeHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.LightOnAndSuspended:
                        case LightRegulationState.LightOffAndSuspended:
                            if (await UserDialogs.ConfirmAsync(AppResources.HclAndLightRegulationSuspendedDoYouWantToStart))
                            {
                                ResumeHclAndLightRegulation();
                            }
                            break;

                        case LightRegulationState.CalibrationRunning:
                            await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationRunning);
                            break;

                        // Same sensor rule as in the running branch: with no light sensor the
                        // error does not block resuming HCL.
                        case LightRegulationState.Error:
                            // If device doesn't have light sensor, HCL ON is authorized
                            if (HasLightSensor == false)
                            {
                                if (await UserDialogs.ConfirmAsync(AppResources.HclSuspendedDoYouWantToStart))
                                {
                                    ResumeHclAndLightRegulation();
                                }
                            }
                            else
                            {
                                await UserDialogs.AlertAsync(AppResources.LightRegulationError);
                            }
                            break;

                        case LightRegulationState.PirTestMode:
                            await UserDialogs.AlertAsync(AppResources.PirTestMode);
                            break;

                    }
                    break;

                // HCL states not handled above only show the unknown-state alert.
                default:
                    await UserDialogs.AlertAsync(AppResources.HclAndLightRegulationUnknownState);
                    break;
            }
        }


        #endregion HCL & Light regulation section

        #region Device sync

        private async Task UpdateLevelsValueAsync()
        {
            try
            {

                // Tunable-white controllers return both level and colour temperature in one read;
                // others only return the light level.
                if (IsTunableWhiteSupported)
                {
                    (bool success, LevelsData result) result = await ActiveController.Levels.GetAsync();
                    // The whole stored snapshot, CmdType and Address included, is replaced by the
                    // read result, so later light-level updates reuse its command type.
                    _levelData = result.result;

                    await RaisePropertyChanged(nameof(TunableWhiteLevel));
                }
                else
                {
                    // Only LightLevel is replaced; CmdType and Address stay from the previous
                    // snapshot and decide how StoreLevelsData applies it.
                    _levelData.LightLevel = (await ActiveController.LightLevel.GetAsync()).Item2;
                }
                // If the snapshot's CmdType is neither Broadcast nor Groupcast, nothing is stored,
                // although LightIntensity is still raised.
                StoreLevelsData(_levelData);
                await RaisePropertyChanged(nameof(LightIntensity));
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(ControlTabViewModel), nameof(UpdateLevelsValueAsync));
            }
        }

        #endregion

        private void OnControllerLightLevelChanged(ControllerLightLevelChangedMessage message)
        {
            // This handler serves controllers without tunable white; until InitializeSamplers has
            // created the light-level sampler, messages are ignored.
            if (_lightLevelValueSampler == null || _lightStateValueSampler == null)
            {
                return;
            }
            // Only the level is taken from the message. The group it applies to comes from the
            // CmdType and Address already held in _levelData, and no notification lock is checked
            // here.
            _levelData.LightLevel = message.LightLevel;
            StoreLevelsData(_levelData);
            // The slider is refreshed only when neither the level nor the light command has a
            // write pending, so a queued toggle also holds back the refresh.
            if (_lightLevelValueSampler.IsWritePending == false && !_lightStateValueSampler.IsWritePending)
            {
                RaisePropertyChanged(nameof(LightIntensity));
            }
            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();

        }
    }
}
