/*
 * Shows and edits the configuration of the currently connected controller, and adds test and
 * calibration flows on top of ConfigurationBaseViewModel. When the page appears, or the controller
 * comes online, the configuration is read from the controller and compared with a stored preset or
 * saved configuration (PreviousConfiguration), which decides the modified and save-needed state.
 * Edited values reach the controller through CreateModifyProperty, which resolves the edited
 * member by name with reflection and writes either a PcsParameter or an HCL curve.
 * Daylight-regulation calibration and the motion-detection (PIR) test are long-running flows that
 * poll or repeat controller calls. Fields shared between callbacks guard or cancel these flows.
 */
namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    using Contracts;
    using Contracts.Persistence;
    using Helpers;
    using MvvmCross.Logging;
    using ControllerCommunication.BleParameters;
    using ControllerCommunication.Controller;
    using ControllerCommunication.Controller.Configuration;
    using Extensions;
    using Messages.CurrentController;
    using Models.Enums;
    using Models.HCL;
    using Resources;
    using Services;
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Utils;
    using Acr.UserDialogs;
    using Events;
    using ViewModels.ConfigurationWizard;
    using ViewModels.Items;
    using Xamarin.Forms;
    using ViewModels.Common;

    public class ActiveControllerConfigurationViewModel : ConfigurationBaseViewModel
    {
        /// <summary>
        /// Kept in a field so the OnSelect lambda can read SelectedProfile after the user has
        /// picked it in the modal page.
        /// </summary>
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        /// <summary>
        /// Starts true so the first ViewAppearing loads from the controller. It is set again when
        /// the controller goes offline and cleared only after a successful load.
        /// </summary>
        private bool _configurationNeedUpdate = true;
        /// <summary>
        /// Non-null only while MotionDetectionTest is running. Cancelling it ends the PIR test
        /// loop, and the test's finally block disposes it and resets it to null.
        /// </summary>
        private CancellationTokenSource _stopPirTestCancellationTokenSource;
        /// <summary>
        /// Reentrancy guard: while one calibration wait is in progress, further calls to
        /// WaitForLightRegulationCalibrationToComplete return at once instead of showing a second
        /// set of dialogs.
        /// </summary>
        private bool _isWaitingForTheLightRegulationCalibrationToComplete;

        /// <inheritdoc />
        public ActiveControllerConfigurationViewModel(
            IConfigurationDataStore configurationDataStore) 
            : base(configurationDataStore)
        {
            Title = AppResources.CurrentConfiguration;

            // Both handlers run on controller events: tunable-white presence changes refresh the
            // min/max visibility, and configuration parameter changes update the derived switches
            // in OnParameterUpdated.
            EventAggregator.Subscribe<TwPresentStatusChangedEvent, PcsParameter>(OnTwPresentStatusChanged);
            EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>(OnParameterUpdated);
        }

        public override bool IsAutoCalibrateShown => HasLightSensor;
        public override bool IsDayLightRegulationValueShown => IsDimController && IsAutoCalibrateShown;
        /// <inheritdoc />
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // Loads only when a reload is pending or forced, so returning to the page does not
            // re-read the controller each time.
            await LoadParametersAsync();

            // The automatic switch-on of light regulation is always left off when this page is
            // shown.
            if (LightRegulationAutoSwitchOn.Value )
            {
                LightRegulationAutoSwitchOn.Value = false;
            }

            // Copies a clone of HCL curve 0 into the editable configuration, so edits on this page
            // do not change the manager's curve object until SetAsync adds it back.
            if (HasHcl && ActiveController.HclManager.IsHclCurveDefined(0))
            {
                ActiveController.Configuration.ConfigParameters.HclCurve1 =
                    ActiveController.HclManager.HclCurves.FirstOrDefault(x => x.Id == 0)?.Clone() ??
                    new HclCurve();
            }

            if(IsIntegratedInputDeviceAdvancedConfigurationSupported)
            {
                // The true argument is passed on every read of the integrated push-button setup. A
                // failed read only alerts the user and leaves the previous behaviour value in
                // place.
                var (isReadOk, readResult) = await ActiveController.InpDevicesManager.InpDevBehaviours.GetIntegratedPbConfigurationAsync(true);

                if(isReadOk)
                {
                    ActiveController.Configuration.ConfigParameters.IntegratedPushButtonBehaviour = readResult.ConvertToIpbFunctionalSet();
                }
                else
                {
                    await UserDialogs.AlertAsync("Error reading Integrated Push Button configuration from controller");
                }
            }
        }

        public override void Suspended()
        {
            base.Suspended();
            // Leaving the page stops a running PIR test by cancelling its token. Without a running
            // test this does nothing.
            OnCancelMotionDetectionTest();
        }

        public override void OnTwPresentStatusChanged(PcsParameter obj)
        {
            base.OnTwPresentStatusChanged(obj);
            RaisePropertyChanged(nameof(this.AreMinMaxTwShown));
        }

        public override bool AreMinMaxTwShown => IsTunableWhiteSupported && this.HasTunableWhite;

        /// <summary>
        /// Without a stored PreviousConfiguration there is nothing to compare against, so the
        /// configuration is never reported as modified in that case.
        /// </summary>
        public override bool IsConfigurationModified => PreviousConfiguration != null && base.IsConfigurationModified;

        /// <summary>
        /// An unknown configuration (PreviousConfiguration null) counts as needing a save, but
        /// nothing is offered while offline.
        /// </summary>
        public override bool IsSaveNeeded => !IsOffline && (IsConfigurationModified || PreviousConfiguration == null);

        /// <summary>
        /// Each read of these command properties creates a new Command instance.
        /// </summary>
        public ICommand MotionDetectionTestCommand => new Command(MotionDetectionTest);

        public ICommand AdvancedCommand => new Command(AdvancedCalibration);

        public ICommand AutoCalibrateCommand => new Command(AutoCalibrate);

        /// <summary>
        /// Test mode is recognised solely by the switch-off delay holding exactly 32767.
        /// </summary>
        public override bool IsTestMode => SwitchOffDelayValue.Value == 32767;

        public override bool HasMotionSensor => ActiveController?.HasMotionSensor ?? false;

        public override bool IsLoadConfigurationButtonShown => true;

        public override bool IsTestModeSupported => HasMotionSensor;

        protected override Configuration CurrentConfiguration => ActiveController?.Configuration;

        
        private void AdvancedCalibration()
        {
            if (IsDimmingSupported)
            {
                AdvancedCalibrationDim();
            }
            else
            {
                AdvancedCalibrationSwitch();
            }
        }

        public override void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.OnLightSensorPresentChanged(obj);

            RaisePropertyChanged(nameof(this.HasLightSensor));
            RaisePropertyChanged(nameof(this.HasMotionSensor));
            RaisePropertyChanged(nameof(this.IsTestModeSupported));
            // The "Value" name is raised as a plain string, not via nameof.
            RaisePropertyChanged("Value");
            RaisePropertyChanged(nameof(this.IsDayLightRegulationValueShown));
            RaisePropertyChanged(nameof(this.IsAutoCalibrateShown));
            RaisePropertyChanged(nameof(this.IsStartWithConfigurationVisibleBroadcastOrGroup1));
        }

        private void AdvancedCalibrationSwitch()
        {
            // Switch controllers open the lux calibration page with fixed switch-off and switch-on
            // limits.
            var parameter = new AdvancedLightCalibrationLuxEyeSViewModel.Parameter(false)
            {
                SwitchOffLimit = 125,
                SwitchOnLimit = 100
            };
            this.ShowModalViewModel<AdvancedLightCalibrationLuxEyeSViewModel>(parameter);
        }

        private void AdvancedCalibrationDim()
        {
            var groupIdType = GroupIdType.GroupIdAll;

            // Builds the target-group bitmask from the four daylight-regulation group switches.
            // Groups 1 to 3 map to bits 1, 2 and 4, and group 4 uses TargetGroupsFlags.Group04.
            // For example, groups 1 and 3 active give 1 | 4 = 5.
            TargetGroupsFlags targeGroupsFlags = (TargetGroupsFlags)((DayLightRegulationGroup1Active.Value ? 1 : 0) |
                                                                  (DayLightRegulationGroup2Active.Value ? 2 : 0) |
                                                                  (DayLightRegulationGroup3Active.Value ? 4 : 0) |
                                                                  (byte)(DayLightRegulationGroup4Active.Value ? TargetGroupsFlags.Group04 : TargetGroupsFlags.None));

            // The start dimming level is taken from the "all groups" group. Closing the page
            // triggers the calibration wait.
            var timeParam = new LightLevelViewModel.Parameter(false)
            {
                TargetGroupId = groupIdType,
                StartDimmingLevel = ActiveController.GroupsManager.GetGroupById(groupIdType).LightLevel,
                TargetGroupsBitmask = targeGroupsFlags,
                OnClose = OnCloseAutoCalibrateDialog,
            };
            this.ShowViewModel<AdvancedLightCalibrationViewModel>(timeParam);
        }

        /// <summary>
        /// Read afresh on every access from the controller's live data; the polling loops below
        /// call GetAsync on it each iteration.
        /// </summary>
        private PcsParameter<LightRegulationState> LightRegulationStatus =>
            ActiveController.LiveData.GetParameter(x => x.LightRegulationStatus);

        private async void OnCloseAutoCalibrateDialog(bool refresh)
        {
            await WaitForLightRegulationCalibrationToComplete();
        }

        /// <summary>
        /// Polls the regulation state and returns true as soon as the controller reports
        /// CalibrationRunning. The counter goes up by one per poll, followed by a
        /// Constants.OneSecondInMs delay, so maxWaitTimeInSec caps the number of polls; with 3
        /// there are at most three reads before returning false.
        /// </summary>
        private async Task<bool> HasLightRegulationCalibrationStarted(int maxWaitTimeInSec)
        {
            int millisecondsElapsed = 0;
            while (millisecondsElapsed < maxWaitTimeInSec)
            {
                (_, LightRegulationState lightRegulationState) = await LightRegulationStatus.GetAsync(true);
                if (lightRegulationState == LightRegulationState.CalibrationRunning)
                {
                    return true;
                }

                await Task.Delay(Constants.OneSecondInMs);
                millisecondsElapsed++;
            }

            return false;
        }

        /// <summary>
        /// Runs the whole calibration feedback sequence: wait for the start, wait for the end, then
        /// report an error, a warning or success. It is triggered from several places, including
        /// dialog close callbacks, value changes and auto-calibration, and the guard flag keeps
        /// overlapping triggers from running it twice.
        /// </summary>
        private async Task WaitForLightRegulationCalibrationToComplete()
        {
            if (_isWaitingForTheLightRegulationCalibrationToComplete)
            {
                return;
            }

            _isWaitingForTheLightRegulationCalibrationToComplete = true;
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                const int WaitForWhileCalibrationOngoingLoadingDialogIsShownInSec = 3;
                bool calibrationStarted =
                    await HasLightRegulationCalibrationStarted(WaitForWhileCalibrationOngoingLoadingDialogIsShownInSec);
                // If calibration never started within the first window, the method ends silently;
                // the finally block still refreshes the description and clears the guard.
                UserDialogs.HideLoading();
                if (!calibrationStarted)
                {
                    return;
                }

                UserDialogs.ShowLoading(AppResources.LightRegulationCalibrationOngoing);

                const int WaitForWhileCalibrationISRunningInSec = 7;
                // Up to 7 polls for the end of the run. Only an Error result stops before the
                // regulation value is re-read.
                LightRegulationState lightRegulationStatus = await WaitForTheLightCalibrationToStopRunning(WaitForWhileCalibrationISRunningInSec);
                UserDialogs.HideLoading();

                if (lightRegulationStatus == LightRegulationState.Error)
                {
                    await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationError, AppResources.Error);
                    return;
                }

                // Re-reads the regulation value from the controller, because calibration sets it
                // on the device side; the property is then raised so the UI shows the new number.
                await ActiveController.Configuration.ConfigParameters.RegulationValue.GetAsync(true);
                await RaisePropertyChanged(nameof(this.DayLightRegulationValue));
                // A calibrated value above 100 only produces a warning; the value itself is kept.
                if (DayLightRegulationValue.Value > 100)
                {
                    await UserDialogs.AlertAsync(AppResources.LightRegulationValueOver100, AppResources.Warning);
                    return;
                }

                await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationSuccess,
                    AppResources.Success);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WaitForLightRegulationCalibrationToComplete", ex);
                // Hides whichever loading dialog was open when the exception occurred, since the
                // normal HideLoading calls were skipped.
                UserDialogs.HideLoading();
            }
            finally
            {
                // Always runs, even after the early returns, so the description and the guard flag
                // are reset on every path.
                await RaisePropertyChanged(nameof(this.DayLightRegulationValueDescription));
                _isWaitingForTheLightRegulationCalibrationToComplete = false;
            }
        }

        /// <summary>
        /// Returns the last state read. The loop breaks as soon as the state is anything other than
        /// CalibrationRunning. If every poll still reports running, CalibrationRunning is returned,
        /// and the caller only branches on Error. Any exception is logged and reported as Error.
        /// </summary>
        private async Task<LightRegulationState> WaitForTheLightCalibrationToStopRunning(int maxWaitTimeInSec)
        {
            LightRegulationState lightRegulationStatus = LightRegulationState.Error;
            try
            {
                int millisecondsElapsed = 0;
                while (millisecondsElapsed < maxWaitTimeInSec)
                {
                    (_, LightRegulationState lightRegulationState) = await LightRegulationStatus.GetAsync(true);
                    lightRegulationStatus = lightRegulationState;
                    if (lightRegulationStatus != LightRegulationState.CalibrationRunning)
                    {
                        break;
                    }

                    await Task.Delay(Constants.OneSecondInMs);
                    millisecondsElapsed++;
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(AdvancedLightCalibrationViewModel), nameof(OnCloseAutoCalibrateDialog));
                lightRegulationStatus = LightRegulationState.Error;
            }

            return lightRegulationStatus;
        }

        /// <summary>
        /// Keeps the UI-only switches consistent with controller-side changes, then refreshes every
        /// bound property. Errors are logged and shown as a dialog, because this is an async void
        /// event handler and nothing awaits it.
        /// </summary>
        private async void OnParameterUpdated(PcsParameter parameter)
        {
            try
            {
                var parameterMetaData = parameter.ParameterMetaData;
                byte propertyId = parameterMetaData.PropertyId;
                TopicIds topicId = parameterMetaData.TopicId;
                // In the extended configuration topic, property 2 carries the daylight-regulation
                // value: byte.MaxValue (255) means regulation is off, and any other value means it
                // is on.
                if (topicId == TopicIds.ConfigurationParameterExtended && propertyId == 2)
                {
                    DayLightRegulationActive.Value = !(DayLightRegulationValue.Value == byte.MaxValue);
                }
                else if (topicId == TopicIds.ConfigurationParameterExtended && propertyId == 0)
                {
                    // Property 0 carries the switch-off delay: 0 turns motion detection off. If
                    // the delay leaves the test-mode value while a PIR test is running, the test
                    // is cancelled.
                    MotionDetectionActive.Value = SwitchOffDelayValue.Value != 0;
                    if (!IsTestMode && _stopPirTestCancellationTokenSource != null)
                    {
                        OnCancelMotionDetectionTest();
                    }
                }

                await RaiseAllPropertiesChanged();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("OnParameterUpdated", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorOnParameterChnage);
            }
        }

        /// <summary>
        /// Creates the two-way wrapper for one configuration member. The current value is read from
        /// the live controller configuration and the compared value from PreviousConfiguration,
        /// both through lambdas so later reassignments are picked up. With a groupProperty, writes
        /// go through the overload that also updates the factory-new state and calls onUpdate.
        /// Without one, writes show a loading dialog, and onUpdate is ignored.
        /// </summary>
        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(
            Expression<Func<Configuration, T>> propertyExpression,
            Expression<Func<bool>> groupProperty = null,
            Action<T> onUpdate = null)
        {
            try
            {
                Action<T> setParameterOfPropertyAsync = groupProperty != null
                    ? async parameterValue => await SetParameterPropertyAsync(propertyExpression, parameterValue, onUpdate)
                    : async parameterValue => await SetParameterPropertyAsync(propertyExpression);

                var modifyProperty = new ConfigurationModifyProperty<T>(
                    () => CurrentConfiguration,
                    () => PreviousConfiguration,
                    propertyExpression, 
                    setParameterOfPropertyAsync);
                
                ConfigureModifyProperty(modifyProperty, groupProperty);

                return modifyProperty;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("CreateModifyProperty", ex);
                throw;
            }
        }

        /// <summary>
        /// Resolves the member name from the expression, writes it, then updates the controller's
        /// factory-new state. onUpdate runs only after both succeed. Failures are logged and shown
        /// as a dialog, not rethrown.
        /// </summary>
        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression,
            T parameterValue, Action<T> onUpdate = null)
        {
            try
            {
                string parameterPropertyName = ExpressionHelper.GetPropertyName(propertyExpression);
                await SetAsync(parameterPropertyName);
                await ActiveController.ChangeFactoryNewStateAsync();
                onUpdate?.Invoke(parameterValue);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("SetParameterPropertyAsync", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToWriteParameter);
            }
        }

        /// <summary>
        /// Same write without the factory-new update or callback, wrapped in a loading dialog that
        /// the finally block always hides.
        /// </summary>
        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);

            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                await SetAsync(propertyName);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "SetProperty", propertyName);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToWriteParameter);
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Dispatches on the member's declared type. A PcsParameter is looked up first in
        /// ConfigParameters and then in Info and written with SetAsync. An HclCurve is added to the
        /// HclManager and written by its index only if the add succeeded. Any other type, or a name
        /// not found, does nothing. Exceptions are logged and rethrown to the
        /// SetParameterPropertyAsync callers.
        /// </summary>
        private async Task SetAsync(string parameterPropertyName)
        {
            try
            {
                Type parameterType = GetParameterType(ActiveController?.Configuration.ConfigParameters, parameterPropertyName);

                if (parameterType == null)
                {
                    return;
                }

                if (typeof(PcsParameter).IsAssignableFrom(parameterType))
                {
                    var parameter = GetParameter<PcsParameter>(ActiveController?.Configuration.ConfigParameters, parameterPropertyName)
                                    ?? GetParameter<PcsParameter>(ActiveController?.Configuration.Info, parameterPropertyName);
                    await parameter.SetAsync();
                    return;
                }

                if (typeof(HclCurve).IsAssignableFrom(parameterType))
                {
                    var hcl = GetParameter<HclCurve>(ActiveController?.Configuration.ConfigParameters, parameterPropertyName);
                    if (hcl != null && ActiveController != null)
                    {
                        var (isHclAdded, index) = ActiveController.HclManager.HclCurve_Add(hcl);
                        if (isHclAdded)
                        {
                            await ActiveController.HclManager.HclCurve_SetAsync(index);
                        }
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("SetAsync", ex);
                throw;
            }
        }

        /// <summary>
        /// Looks only at public instance properties of the host and returns the type of the first
        /// one matching by exact name or by the group-name rule. It returns null for a null host or
        /// when nothing matches.
        /// </summary>
        public Type GetParameterType(object parameterPropertiesHost, string parameterPropertyName)
        {
            try
            {
                if (parameterPropertiesHost == null)
                {
                    return null;
                }

                var configProperties = parameterPropertiesHost.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo propertyInfo in configProperties)
                {
                    if (propertyInfo.Name == parameterPropertyName || IsGroupsProperty(propertyInfo.Name, parameterPropertyName))
                    {
                        return propertyInfo.PropertyType;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("GetParameterType", ex);
                throw;
            }
        }

        /// <summary>
        /// Like GetParameterType, but returns the value of the first matching property whose type
        /// is assignable to T. A match of another type is skipped, so the search continues, and
        /// default(T) is returned when nothing fits.
        /// </summary>
        private static T GetParameter<T>(object parameterPropertiesHost, string parameterPropertyName)
        {
            try
            {
                if (parameterPropertiesHost == null)
                {
                    return default(T);
                }

                var configProperties = parameterPropertiesHost.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo propertyInfo in configProperties)
                {
                    if (propertyInfo.Name == parameterPropertyName || IsGroupsProperty(propertyInfo.Name, parameterPropertyName))
                    {
                        var type = propertyInfo.PropertyType;

                        if (typeof(T).IsAssignableFrom(type))
                        {
                            return (T)propertyInfo.GetValue(parameterPropertiesHost);
                        }
                    }
                }

                return default(T);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("GetParameter", ex);
                throw;
            }
        }

        /// <summary>
        /// Lets a numbered group name match a plural collection property: the parameter name must
        /// contain "Group" and, without its last character, equal the property name with trailing
        /// 's' removed. For example, "Group1" becomes "Group", and "Groups" becomes "Group", so
        /// they match.
        /// </summary>
        private static bool IsGroupsProperty(string propertyName, string parameterPropertyName)
        {
            if (parameterPropertyName.Contains("Group")
                && (parameterPropertyName.Substring(0, parameterPropertyName.Length - 1) == propertyName.TrimEnd('s')))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the profile list without the current configuration entry, limited to profiles for
        /// this controller's type. Selecting a profile applies it, and closing the list starts the
        /// follow-up in OnSelectConfigurationViewModelClose.
        /// </summary>
        public override void SelectBasisConfiguration()
        {
            _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
            {
                IsCurrentConfigurationShown = false,
                Title = AppResources.Profiles,
                OnSelect = () => ApplyProfileAsync(this._selectConfigurationViewModelParameters.SelectedProfile),
                ControllerType = this.CurrentConfiguration.Type,
                OnClose = OnSelectConfigurationViewModelClose
            };
            this.ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        /// <summary>
        /// Applying a profile can start a calibration and change grouping and scene data on the
        /// controller, so after the dialog closes the calibration is awaited and those parameter
        /// sets are reloaded when the app supports them.
        /// </summary>
        private async void OnSelectConfigurationViewModelClose()
        {
            await WaitForLightRegulationCalibrationToComplete();
            if (IsSupportedByApp(AppFeaturesType.TopicConnectedDevicesInfo) && IsGroupingSupported)
	        {
		        await ActiveController.LoadGroupingConfigurationParametersAsync(true);
	        }

            if (IsSupportedByApp(AppFeaturesType.TopicScenes))
            {
                await ActiveController.LoadSceneConfigurationParametersAsync(true);
            }
        }

        /// <summary>
        /// Asks for confirmation, applies the profile's configuration to the controller, and then
        /// makes the profile the comparison base, so the page shows no pending changes right after
        /// applying. It returns false on cancel or failure, and the finally block hides the loading
        /// dialog in every case.
        /// </summary>
        private async Task<bool> ApplyProfileAsync(ProfileListItemViewModel profile)
        {
            try
            {
                string msg = string.Format(AppResources.ApplyProfileMessage, profile.Name);

                // Inform user that DALI params are not included in his profile.
                if (AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.DaliParameters))
                {
                    msg += " " + AppResources.ApplyProfileMessage_DaliParamsWarning;
                }

                bool isConfirmed = await UserDialogs.ConfirmAsync(msg, AppResources.ConfirmApplyProfile);
                if (!isConfirmed)
                {
                    return false;
                }

                UserDialogs.ShowLoading(AppResources.PleaseWait);
                await this.ActiveController.ApplyConfigurationAsync(profile.Configuration);
                PreviousConfiguration = profile.Configuration;
                SetExpertSettingsFlags();
                await RaiseAllPropertiesChanged();
                return true;
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(ActiveControllerConfigurationViewModel), nameof(ApplyProfileAsync));
                UserDialogs.Alert("Failed to apply profile " + profile.Name);
                return false;
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Offline only marks the configuration as stale for the next load. Demo and Online attempt
        /// a load, but LoadParametersAsync skips demo mode unless forced. Any other state throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (CurrentDeviceState)
            {
                
                case ControllerState.Offline:
                    _configurationNeedUpdate = true;
                    break;
                case ControllerState.Demo:
                case ControllerState.Online:
                    await LoadParametersAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            await this.RaisePropertyChanged(nameof(this.IsOffline));
        }

        protected override async void OnDayLightRegulationValueChanged(ushort value)
        {
            base.OnDayLightRegulationValueChanged(value);
            // A new regulation value on the controller is followed by the calibration wait; the
            // guard flag keeps it from overlapping a wait that is already running.
            await WaitForLightRegulationCalibrationToComplete();
        }

        protected override async void OnDayLightRegulationActiveChanged(bool isLrActive)
        {
            base.OnDayLightRegulationActiveChanged(isLrActive);
            // Only switching regulation on waits for a calibration; switching it off does not.
            if (isLrActive)
            {
                await WaitForLightRegulationCalibrationToComplete();
            }
        }

        private async void AutoCalibrate()
        {
            await PerformAutoCalibrationAsync();
        }

        private async Task PerformAutoCalibrationAsync()
        {
            if (await UserDialogs.ConfirmAsync(AppResources.AutoCalibrateMessage, AppResources.AutoCalibrationTitle, AppResources.AutoCalibrationOk, AppResources.AutoCalibrationCancle))
            {
                ushort regulationValue;
                if (IsDimmingSupported && IsPresentationMode)
                {
                    regulationValue = 30; // PresentationMode default value
                }
                else
                {
                    regulationValue = 80; // OutdoorMode default value
                }

                await TriggerLightRegulationCalibrationInController(regulationValue);

                await WaitForLightRegulationCalibrationToComplete();
            }
        }

        /// <summary>
        /// Assigning a different value leaves the start of calibration to that value's change
        /// handling. When the value already equals the target, assigning it would change nothing,
        /// so calibration is started explicitly instead.
        /// </summary>
        private async Task TriggerLightRegulationCalibrationInController(ushort regulationValue)
        {
            if (DayLightRegulationValue.Value != regulationValue)
            {
                DayLightRegulationValue.Value = regulationValue;
            }
            else
            {
                await ActiveController.StartCalibrationAsync();
            }
        }

        /// <summary>
        /// Starts the PIR test, then shows a Stop alert that is not awaited: when it is dismissed,
        /// its continuation cancels the token. Until then the test is restarted every minute, and
        /// cancellation ends the delay with TaskCanceledException, which only exits the loop before
        /// the test is stopped.
        /// </summary>
        private async void MotionDetectionTest()
        {
            try
            {
                if (await UserDialogs.ConfirmAsync(AppResources.MotionDetectionTestMessage, AppResources.MotionDetectionTestTitle))
                {
                    this._stopPirTestCancellationTokenSource = new CancellationTokenSource();
                    await ActiveController.StartPirTestAsync();
                    UserDialogs
                        .AlertAsync(AppResources.MotionDetectionTestActive, AppResources.TestMode, AppResources.Stop)
                        .ContinueWith(x => OnCancelMotionDetectionTest());
                    try
                    {
                        while (!this._stopPirTestCancellationTokenSource.IsCancellationRequested)
                        {
                            await Task.Delay(TimeSpan.FromMinutes(1), this._stopPirTestCancellationTokenSource.Token);
                            await ActiveController.StartPirTestAsync();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                    }

                    await ActiveController.StopPirTestAsync();
                }
            }
            catch (Exception ex)
            {
                // On any failure the test is still stopped, with its own error logged separately,
                // so the controller is not left in test mode before the error dialog appears.
                Track.TrackWarning(ex, nameof(ActiveControllerConfigurationViewModel), nameof(MotionDetectionTest));
                try
                {
                    await ActiveController.StopPirTestAsync();
                }
                catch (Exception stopEx)
                {
                    Track.TrackWarning(stopEx, nameof(ActiveControllerConfigurationViewModel), nameof(MotionDetectionTest));
                }

                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToWriteParameter);
            }
            finally
            {
                UserDialogs.HideLoading();
                // Disposing and nulling the token source marks the test as finished for
                // OnParameterUpdated and OnCancelMotionDetectionTest.
                if (this._stopPirTestCancellationTokenSource != null)
                {
                    this._stopPirTestCancellationTokenSource.Dispose();
                    this._stopPirTestCancellationTokenSource = null;
                }
            }
        }

        private void OnCancelMotionDetectionTest()
        {
            this._stopPirTestCancellationTokenSource?.Cancel();
        }

        public async Task LoadParametersAsync(bool forceLoad = false)
        {
            // Loads when a reload is pending and the controller is online and not in demo mode, or
            // whenever forceLoad is set, which bypasses all three checks.
            if ((this._configurationNeedUpdate && !IsOffline && !IsCurrentDeviceInDemoMode) || forceLoad)
            {
                try
                {
                    IsBusy = true;
                    UserDialogs.ShowLoading(AppResources.LoadingConfig);

                    await UpdateCurrentConfigurationAsync();
                    UserDialogs.HideLoading();

                    // No stored preset or saved configuration matched the controller's
                    // configuration name, so the user is offered to save it as a new one.
                    if (this.PreviousConfiguration == null)
                    {
                        var result = await this.UserDialogs.ConfirmAsync(
                            new ConfirmConfig()
                            {
                                Message = AppResources.NewConfigurationDetectedMsg,
                                OkText = AppResources.Ok,
                                CancelText = AppResources.Cancel,
                                Title = AppResources.NewConfigurationDetected,
                            });

                        if (result)
                        {
                            await this.SaveAsync();
                        }
                        else
                        {
                            this.UserDialogs.Toast(AppResources.ConfigurationNotSaved);
                        }
                    }

                    // Cleared only on success; after an exception the flag stays set and the next
                    // appearance or connection change retries.
                    _configurationNeedUpdate = false;
                
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(ActiveControllerConfigurationViewModel), "LoadParametersAsync");
                    UserDialogs.HideLoading();
                    UserDialogs.Alert(AppResources.ConfigurationReadError);
                }
                finally
                {
                    IsBusy = false;
                }

            }
        }

        private async Task UpdateCurrentConfigurationAsync()
        {
            try
            {
                await ActiveController.LoadConfigurationParametersFastAsync();
                var name = this.CurrentConfiguration.Name;
                // Preset configurations are matched by name and controller type first; only when
                // none matches is a saved configuration loaded by name from the data store.
                var previousConfiguration = ConfigurationDataStore.GetPresetConfiguration(name, this.CurrentConfiguration.Type)
                                            ?? await ConfigurationDataStore.LoadAsync(name);
                this.PreviousConfiguration = previousConfiguration;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        protected override async Task SaveAsync()
        {
            // Preset configurations are not overwritten: a clone with an empty name goes to the
            // save-as dialog, and the choice is applied in OnCloseSaveAsPresetConfiguration.
            if (this.IsPresetConfiguration(this.CurrentConfiguration.Name))
            {
                var newConf = this.CurrentConfiguration.Clone();
                newConf.Name = string.Empty;
                var config = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = newConf,
                    OnClose = this.OnCloseSaveAsPresetConfiguration
                };
                await this.ShowModalViewModel<SaveConfigurationViewModel>(config);
            }
            else
            {
                await base.SaveAsync();
            }
        }

        private async void OnCloseSaveAsPresetConfiguration(Configuration savedConfig)
        {
            try
            {
                this.UserDialogs.ShowLoading(AppResources.PleaseWait);
                // The saved copy becomes the comparison base, and its name and description are
                // written to the controller's info parameters so device and store agree.
                this.PreviousConfiguration = savedConfig;
                var configInfo = this.ActiveController.Configuration.Info;
                await configInfo.Name.SetAsync(this.PreviousConfiguration.Name);
                await configInfo.Description.SetAsync(this.PreviousConfiguration.Description);
                await this.RaiseAllPropertiesChanged();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(ActiveControllerConfigurationViewModel), nameof(this.OnCloseSaveAsPresetConfiguration));
            }
            finally
            {
                this.UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Renaming implies a save, so pending changes require confirmation first. base.SaveAsync
        /// is called directly, skipping this class's preset save-as path.
        /// </summary>
        protected override async Task<bool> OnEditNameAsync()
        {
            if (this.IsConfigurationModified)
            {
                var result = await this.UserDialogs.ConfirmAsync(
                    new ConfirmConfig()
                    {
                        Message = "Changing the name while having changes (*) will implicitly save all changes. Do you want to continue?",
                        Title = "Warning",
                        OkText = AppResources.Ok,
                        CancelText = AppResources.Cancel,
                    });

                if (!result)
                {
                    return false;
                }
            }

            var onEditResult = await base.OnEditNameAsync();
            if(onEditResult)
            {
                await base.SaveAsync();
                return true;
            }

            return false;
        }
    }
}
