/*
 * Lets the user edit the active controller's live configuration. Each editable property writes its
 * parameter to the device as soon as it changes, and compares it against PreviousConfiguration,
 * the stored or preset configuration found under the controller's configuration name. Event
 * subscriptions refresh the bindings when the tunable-white status or any configuration parameter
 * changes. Connection-state changes, Resumed and LoadParametersAsync read the configuration again
 * while _configurationNeedUpdate is set. The class also drives auto and advanced calibration,
 * applying a profile, saving (a preset is routed to a save-as dialog) and a motion detection test
 * that restarts every minute until it is cancelled.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;
using Prism.Events;
using Xamarin.Forms;
using Logger = Syrovio.Xamarin.Core.Common.Services.Logger;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class CurrentConfigurationViewModel : ConfigurationBaseViewModel
    {
        /// <summary>
        /// Kept as a field so the OnSelect lambda can read SelectedProfile from this same object
        /// after the selection dialog has filled it in.
        /// </summary>
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;

        /// <summary>
        /// Starts true so the first LoadParametersAsync reads from the controller. It is set again
        /// on Online, after a failed auto calibration and by OnCloseAutoCalibrateDialog, and
        /// cleared only after a successful load.
        /// </summary>
        private bool _configurationNeedUpdate = true;
        /// <summary>
        /// Non-null only while MotionDetectionTest is running; OnParameterUpdated uses the null
        /// check to tell whether a test is active, and cancelling it ends the restart loop.
        /// </summary>
        private CancellationTokenSource _stopPirTestCancellationTokenSource;

        public CurrentConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
            : base(userDialogs, configurationDataStore)
        {
            Title = AppResources.CurrentConfiguration;

            // Both handlers run for every published event of these types; OnParameterUpdated
            // filters by topic and property id itself.
            EventAggregator.Subscribe<Events.TwPresentStatusChangedEvent, PcsParameter>(OnTwPresentStatusChanged);
            EventAggregator.Subscribe<Events.ConfigurationParameterChangedEvent, PcsParameter>(OnParameterUpdated);
        }

        private void OnTwPresentStatusChanged(PcsParameter obj)
        {
            RaisePropertyChanged(nameof(AreMinMaxTwShown));
        }

        /// <summary>
        /// The tunable-white min/max fields appear only when the feature is both supported and
        /// present; OnTwPresentStatusChanged re-raises this after status events.
        /// </summary>
        public override bool AreMinMaxTwShown => SupportsTunableWhite && HasTunableWhite;

        /// <summary>
        /// Without a baseline nothing counts as modified, so the base comparison applies only once
        /// a matching stored configuration has been found.
        /// </summary>
        public override bool IsConfigurationModified => PreviousConfiguration != null && base.IsConfigurationModified;

        /// <summary>
        /// Saving is offered while online when values differ from the baseline, or when no baseline
        /// exists, as after the new-configuration prompt in LoadParametersAsync was declined.
        /// </summary>
        public override bool IsSaveNeeded => !IsOffline && (IsConfigurationModified || PreviousConfiguration == null);

        /// <summary>
        /// Gets the <see cref="ICommand"/> to start the motion detection test.
        /// </summary>
        public ICommand MotionDetectionTestCommand => new Command(MotionDetectionTest);

        /// <summary>
        /// Gets the <see cref="ICommand"/> to open the advanced calibration.
        /// </summary>
        public ICommand AdvancedCommand => new Command(AdvancedCalibration);

        /// <summary>
        /// Gets the <see cref="ICommand"/> to start the auto calibration.
        /// </summary>
        public ICommand AutoCalibrateCommand => new Command(AutoCalibrate);

        /// <summary>
        /// Test mode is read from the switch-off delay: it counts as active only while that value
        /// equals 32767.
        /// </summary>
        public override bool IsTestMode => SwitchOffDelayValue.Value == 32767;

        public override bool IsAutoCalibrateShown => true;

        public override bool IsDayLightRegulationValueShown => IsDimController && IsAutoCalibrateShown;

        /// <summary>
        /// Both sensor flags read false when there is no active controller.
        /// </summary>
        public override bool HasMotionSensor => ActiveController?.HasMotionSensor ?? false;

        public override bool HasLightSensor => ActiveController?.HasLightSensor ?? false;

        public override bool IsLoadConfigurationButtonShown => true;

        public override bool IsTestModeSupported => HasMotionSensor;

        /// <summary>
        /// The live configuration of the active controller, or null without one; the modify
        /// properties and the save logic both read it through this getter.
        /// </summary>
        protected override Configuration CurrentConfiguration => ActiveController?.Configuration;

        /// <summary>
        /// Chooses the calibration screen by controller type: Switch gets the lux dialog with fixed
        /// limits, and the three DALI types get the dim calibration. Unknown does nothing, and any
        /// other type throws ArgumentOutOfRangeException.
        /// </summary>
        private void AdvancedCalibration()
        {
            switch (CurrentConfiguration.Type)
            {
                case ControllerType.Switch:
                    AdvancedCalibrationSwitch();
                    break;
                case ControllerType.Dali:
                case ControllerType.DaliBt:
                case ControllerType.DaliEcoBt:
                    AdvancedCalibrationDim();
                    break;
                case ControllerType.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Besides the base handling, re-raises IsTestModeSupported because it derives from
        /// HasMotionSensor.
        /// </summary>
        public override void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.OnLightSensorPresentChanged(obj);
            RaisePropertyChanged(nameof(HasLightSensor));
            RaisePropertyChanged(nameof(HasMotionSensor));
            RaisePropertyChanged(nameof(IsTestModeSupported));
        }

        private void AdvancedCalibrationSwitch()
        {
            // Opened modally with fixed limits of 125 to switch off and 100 to switch on; there is
            // no close callback, so no value is read back afterwards.
            var parameter = new AdvancedLightCalibrationLuxEyeSViewModel.Parameter(false)
            {
                SwitchOffLimit = 125,
                SwitchOnLimit = 100
            };

            ShowModalViewModel<AdvancedLightCalibrationLuxEyeSViewModel>(parameter);
        }

        private void AdvancedCalibrationDim()
        {
            // OnClose is passed so that the calibrated regulation value is fetched from the
            // controller once the dim calibration screen closes.
            var parameter = new AdvancedLightCalibrationViewModel.Parameter(false) { OnClose = OnCloseAutoCalibrateDialog };
            ShowViewModel<AdvancedLightCalibrationViewModel>(parameter);
        }

        /// <summary>
        /// An async void callback that nothing awaits, so every failure is caught here. In
        /// presentation or demo mode it only stores the refresh flag.
        /// </summary>
        private async void OnCloseAutoCalibrateDialog(bool refresh)
        {
            try
            {
                _configurationNeedUpdate = refresh;
                if (!IsPresentationMode && !IsDemoMode)
                {
                    await Task.Delay(500);
                    // needs to be reloaded first to get new machted receptor regulation value
                    int calculatedRegulationValue = await ActiveController.LiveData.GetParameter<int>(x => x.CalculatedRegulationValue).GetAsync(true);
                    // A negative result is taken as no calculated value and leaves the regulation
                    // value unchanged; for example, 412 is cast to ushort and written as 412.
                    if (calculatedRegulationValue >= 0)
                    {
                        await ActiveController.Configuration.ConfigParameters.RegulationValue.SetAsync((ushort)calculatedRegulationValue);
                        RaisePropertyChanged(nameof(DayLightRegulationValue));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(OnCloseAutoCalibrateDialog), exception);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringStopingTheAutocalibration);
            }
        }

        /// <summary>
        /// Synchronous handler for every configuration parameter change: it keeps the derived
        /// "active" switches consistent with their raw values, then refreshes all bindings.
        /// </summary>
        private void OnParameterUpdated(PcsParameter parameter)
        {
            try
            {
                var parameterMetaData = parameter.ParameterMetaData;
                var propertyId = parameterMetaData.PropertyId;
                var topicId = parameterMetaData.TopicId;

                // Extended property 2: daylight regulation counts as active unless its value is
                // 255, so 255 gives false and 30 gives true.
                if (topicId == TopicIds.ConfigurationParameterExtended && propertyId == 2)
                {
                    DayLightRegulationActive.Value = DayLightRegulationValue.Value != 255;
                }
                else
                {
                    // Extended property 0: motion detection is active for any non-zero switch-off
                    // delay. If the value has left 32767 while a test loop is running, that loop
                    // is cancelled.
                    if (topicId == TopicIds.ConfigurationParameterExtended && propertyId == 0)
                    {
                        MotionDetectionActive.Value = SwitchOffDelayValue.Value != 0;
                        if (!IsTestMode && _stopPirTestCancellationTokenSource != null)
                        {
                            OnCancelMotionDetectionTest();
                        }
                    }
                }

                RaiseAllPropertiesChanged();
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(OnParameterUpdated), exception);
                // Not awaited because this handler is synchronous, so the dialog is shown without
                // blocking the handler.
                _userDialogs.ShowErrorDialogAsync(AppResources.ErrorOnParameterChnage);
            }
        }

        /// <summary>
        /// Chooses how a changed value reaches the device. With a group property, the write also
        /// clears the factory-new state and then calls onUpdate, with no loading overlay. Without
        /// one, the write runs under a loading overlay and onUpdate is never called. Both writers
        /// are async void actions, so setting a value does not wait for the device.
        /// </summary>
        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(Expression<Func<Configuration, T>> propertyExpression, Expression<Func<bool>> groupProperty = null, Action<T> onUpdate = null)
        {
            try
            {
                Action<T> updateParameter = groupProperty != null
                    ? async (parameterValue) => { await SetParameterPropertyAsync(propertyExpression, parameterValue, onUpdate); }
                    : (Action<T>)(async parameterValue => { await SetParameterPropertyAsync(propertyExpression); });

                // Both configurations are passed as getters, so the property always sees the
                // objects currently assigned, which change on load, profile apply and save.
                ConfigurationModifyProperty<T> modifyProperty = new ConfigurationModifyProperty<T>(() => CurrentConfiguration, () => PreviousConfiguration, propertyExpression, updateParameter);
                ConfigureModifyProperty(modifyProperty, groupProperty);
                return modifyProperty;
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(CreateModifyProperty), exception);
                throw;
            }
        }

        /// <summary>
        /// Runs the steps in order: write the parameter, clear the controller's factory-new state,
        /// then notify onUpdate with the new value. A failure in any step stops the rest and is
        /// reported to the user, not rethrown.
        /// </summary>
        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression, T parameterValue, Action<T> onUpdate = null)
        {
            try
            {
                var propertyName = ExpressionHelper.GetPropertyName(propertyExpression);

                await SetAsync(propertyName);

                await ActiveController.ChangeFactoryNewStateAsync();

                onUpdate?.Invoke(parameterValue);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(SetParameterPropertyAsync), exception);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToWriteParameter);
            }
        }

        /// <summary>
        /// The overlay stays up for the whole write; the finally block hides it even after the
        /// error dialog.
        /// </summary>
        private async Task SetParameterPropertyAsync<T>(Expression<Func<Configuration, T>> propertyExpression)
        {
            var propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                await SetAsync(propertyName);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, "SetProperty", propertyName);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToWriteParameter);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Looks for the parameter by name first in ConfigParameters, then in Info, and pushes its
        /// current value to the device. A name found in neither leaves parameter null, so the call
        /// throws. That exception is logged with the parameter name and rethrown to the callers
        /// above, which show the write error.
        /// </summary>
        private async Task SetAsync(string parameterPropertyName)
        {
            PcsParameter parameter = null;
            try
            {
                parameter = GetParameter(ActiveController?.Configuration.ConfigParameters, parameterPropertyName) ??
                            GetParameter(ActiveController?.Configuration.Info, parameterPropertyName);
                await parameter.SetAsync();
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(SetAsync) + $"{parameter?.ParameterMetaData.ParameterName}", exception);
                throw;
            }
        }

        /// <summary>
        /// Reflects over the host's public instance properties and returns the value of the first
        /// one whose name matches exactly (case-sensitive) and whose type is PcsParameter or
        /// derived from it. A same-named property of another type is skipped; a null host or no
        /// match returns null.
        /// </summary>
        private static PcsParameter GetParameter(object parameterPropertiesHost, string parameterPropertyName)
        {
            try
            {
                if (parameterPropertiesHost == null)
                {
                    return null;
                }
                foreach (var propertyInfo in parameterPropertiesHost.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (propertyInfo.Name != parameterPropertyName)
                    {
                        continue;
                    }

                    var propertyType = propertyInfo.PropertyType;
                    if (typeof(PcsParameter).IsAssignableFrom(propertyType))
                    {
                        return (PcsParameter)propertyInfo.GetValue(parameterPropertiesHost);
                    }
                }

                return null;
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(GetParameter), exception);
                throw;
            }
        }

        /// <summary>
        /// Opens the profile chooser modally, limited to the current controller type and without
        /// the current configuration entry. Choosing a profile runs ApplyProfileAsync.
        /// </summary>
        public override void SelectBasisConfiguration()
        {
            _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
            {
                IsCurrentConfigurationShown = false,
                Title = AppResources.Profiles,
                OnSelect = () => ApplyProfileAsync(_selectConfigurationViewModelParameters.SelectedProfile),
                ControllerType = CurrentConfiguration.Type
            };
            ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        /// <summary>
        /// Returns false when the user declines or applying fails, and true only after the whole
        /// sequence has succeeded.
        /// </summary>
        private async Task<bool> ApplyProfileAsync(ProfileListItemViewModel profile)
        {
            try
            {
                if (!await _userDialogs.ConfirmAsync(($"{AppResources.ApplyProfileMessage} '{profile.Name}'"), AppResources.ConfirmApplyProfile))
                {
                    return false;
                }

                _userDialogs.ShowLoading(AppResources.PleaseWait);

                var controller = ActiveController;
                await controller.ApplyFastAsync(profile.Configuration);

                // Presentation mode is read after the profile has been written; if it is on, it is
                // written on again.
                if (controller.PresentationMode.Value)
                {
                    await controller.PresentationMode.SetAsync(true);
                }

                await controller.ChangeFactoryNewStateAsync();
                // The applied profile becomes the comparison baseline for IsConfigurationModified
                // and IsSaveNeeded.
                PreviousConfiguration = profile.Configuration;
                RaiseAllPropertiesChanged();
                return true;
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, nameof(CurrentConfigurationViewModel), nameof(ApplyProfileAsync));
                _userDialogs.Alert($"Failed to apply profile {profile.Name}");
                return false;
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Online only marks the configuration for reload on the next LoadParametersAsync.
        /// Presentation and demo modes load straight away. Any other state throws before IsOffline
        /// is re-raised.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            switch (CurrentDeviceState)
            {
                case ControllerState.Online:
                    _configurationNeedUpdate = true;
                    break;
                case ControllerState.InPresentationMode:
                case ControllerState.InDemoMode:
                    await LoadParametersAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(nameof(IsOffline));
        }

        private async void AutoCalibrate()
        {
            await StartAutoCalibrationAsync();
        }

        /// <summary>
        /// Runs only after the user confirms. On a non-switch controller in presentation mode with
        /// a regulation value other than 30, it only sets the value to 30. For example, 45 becomes
        /// 30 with no calibration, and a second run at 30 starts it. All other cases start
        /// calibration on the device, then wait 7 seconds and reload the configuration and
        /// baseline.
        /// </summary>
        private async Task StartAutoCalibrationAsync()
        {
            if (await _userDialogs.ConfirmAsync(AppResources.AutoCalibrateMessage,
                    AppResources.AutoCalibrationTitle,
                    AppResources.AutoCalibrationOk,
                    AppResources.AutoCalibrationCancle)
            )
            {
                try
                {
                    _userDialogs.ShowLoading(AppResources.PleaseWait);
                    if (CurrentConfiguration.Type != ControllerType.Switch)
                    {
                        if (IsPresentationMode && DayLightRegulationValue.Value != 30)
                        {
                            DayLightRegulationValue.Value = 30;
                        }
                        else
                        {
                            await ActiveController.StartCalibrationAsync();
                        }
                    }
                    else
                    {
                        await ActiveController.StartCalibrationAsync();
                    }

                    await Task.Delay(7000);

                    await UpdateCurrentConfigurationAsync();
                }
                catch (Exception exception)
                {
                    Track.TrackWarning(exception, nameof(CurrentConfigurationViewModel), nameof(StartAutoCalibrationAsync));
                    // A failure marks the configuration stale so the next load reads it from the
                    // controller again.
                    _configurationNeedUpdate = true;
                    _userDialogs.Alert("Auto calibration failed");
                }
                finally
                {
                    RaisePropertyChanged(nameof(DayLightRegulationValue));
                    _userDialogs.HideLoading();
                }
            }
        }

        /// <summary>
        /// The token source is created before the test starts, so the dialog's stop button,
        /// OnParameterUpdated and Suspended can all end it. The start command is sent again after
        /// each one-minute wait. Cancelling the delay throws TaskCanceledException, which ends the
        /// loop and leads to StopPirTestAsync.
        /// </summary>
        private async void MotionDetectionTest()
        {
            try
            {
                if (await _userDialogs.ConfirmAsync(AppResources.MotionDetectionTestMessage, AppResources.MotionDetectionTestTitle))
                {
                    _stopPirTestCancellationTokenSource = new CancellationTokenSource();
                    await ActiveController.StartPirTestAsync();

                    var loadingConfig = _userDialogs.Loading(
                        AppResources.MotionDetectionTestActive,
                        OnCancelMotionDetectionTest,
                        AppResources.StopMotionDetectionTest,
                        true);

                    loadingConfig.Show();

                    try
                    {
                        // Checked again after each restart, so a cancel that arrives while
                        // StartPirTestAsync is in flight still ends the loop.
                        while (!_stopPirTestCancellationTokenSource.IsCancellationRequested)
                        {
                            await Task.Delay(TimeSpan.FromMinutes(1), _stopPirTestCancellationTokenSource.Token);
                            await ActiveController.StartPirTestAsync();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        //Ignore
                    }

                    await ActiveController.StopPirTestAsync();
                }
            }
            catch (Exception exception)
            {
                // On any other failure it still tries to stop the test; a failed stop is only
                // logged so the user still sees the alert.
                Track.TrackWarning(exception, nameof(CurrentConfigurationViewModel), nameof(MotionDetectionTest));
                try
                {
                    await ActiveController.StopPirTestAsync();
                }
                catch (Exception stopException)
                {
                    Logger.Current.Exception(nameof(MotionDetectionTest), stopException);
                }
                _userDialogs.HideLoading();
                _userDialogs.Alert("Motion detection test failed");
            }
            finally
            {
                _userDialogs.HideLoading();
                // Disposed and cleared here so OnCancelMotionDetectionTest and OnParameterUpdated
                // see no running test afterwards.
                if (_stopPirTestCancellationTokenSource != null)
                {
                    _stopPirTestCancellationTokenSource.Dispose();
                    _stopPirTestCancellationTokenSource = null;
                }
            }
        }

        private void OnCancelMotionDetectionTest()
        {
            _stopPirTestCancellationTokenSource?.Cancel();
        }

        public override void Suspended()
        {
            base.Suspended();
            OnCancelMotionDetectionTest();
        }

        /// <summary>
        /// Reloads only if a reload is due, then forces LightRegulationAutoSwitchOn off before
        /// refreshing all bindings.
        /// </summary>
        public override async void Resumed()
        {
            base.Resumed();
            await LoadParametersAsync();

            if (LightRegulationAutoSwitchOn.Value)
            {
                LightRegulationAutoSwitchOn.Value = false;
            }
            RaiseAllPropertiesChanged();
        }

        public async Task LoadParametersAsync(bool forceLoad = false)
        {
            // && binds tighter than ||, so the condition reads (needs update, online and not in
            // demo) or forceLoad; for example, with the flag cleared and forceLoad false nothing
            // happens.
            if (_configurationNeedUpdate && !IsOffline && !IsCurrentDeviceInDemoMode || forceLoad)
            {
                try
                {
                    IsBusy = true;
                    _userDialogs.ShowLoading(AppResources.LoadingConfig);

                    await UpdateCurrentConfigurationAsync();

                    // The overlay is hidden before the save prompt so it does not cover the
                    // dialog.
                    _userDialogs.HideLoading();

                    // No stored match means an unknown configuration; declining the prompt only
                    // shows a toast, and the flag is still cleared below, so the question does not
                    // return until a reload is triggered again.
                    if (PreviousConfiguration == null)
                    {
                        var config = new ConfirmConfig
                        {
                            Message = AppResources.NewConfigurationDetectedMsg,
                            OkText = AppResources.Ok,
                            CancelText = AppResources.Cancel,
                            Title = AppResources.NewConfigurationDetected
                        };
                        if (await _userDialogs.ConfirmAsync(config))
                        {
                            await SaveAsync();
                        }
                        else
                        {
                            _userDialogs.Toast(AppResources.ConfigurationNotSaved);
                        }
                    }

                    // This line is reached only on success; after a failure the flag stays set, so
                    // the next call retries the load.
                    _configurationNeedUpdate = false;
                }
                catch (Exception exception)
                {
                    Track.TrackWarning(exception, nameof(CurrentConfigurationViewModel), nameof(LoadParametersAsync));
                    _userDialogs.HideLoading();
                    _userDialogs.Alert(AppResources.ConfigurationReadError);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Reads the configuration from the controller, then resolves the baseline by name: first a
        /// preset of the same name and type, then a stored configuration. The result may be null,
        /// which drives the new-configuration prompt and IsSaveNeeded. Errors are written to the
        /// console and rethrown.
        /// </summary>
        private async Task UpdateCurrentConfigurationAsync()
        {
            try
            {
                await ActiveController.LoadConfigurationParametersFastAsync(false);

                var currentConfigName = CurrentConfiguration.Name;
                var selectedConfig = _configurationDataStore.GetPresetConfiguration(currentConfigName, CurrentConfiguration.Type);
                if (selectedConfig == null)
                {
                    selectedConfig = await _configurationDataStore.LoadAsync(currentConfigName);
                }

                PreviousConfiguration = selectedConfig;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// When the current name belongs to a preset, the base save is skipped. Instead, a clone
        /// with an empty name goes to the save-as dialog, and every other name is saved by the base
        /// class.
        /// </summary>
        protected override async Task SaveAsync()
        {
            if (IsPresetConfiguration(CurrentConfiguration.Name))
            {
                var config = CurrentConfiguration.Clone();
                config.Name = string.Empty;
                var saveConfigurationViewModelParameter = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = config,
                    OnClose = OnCloseSaveAsPresetConfiguration
                };
                ShowModalViewModel<SaveConfigurationViewModel>(saveConfigurationViewModelParameter);
            }
            else
            {
                await base.SaveAsync();
            }
        }

        /// <summary>
        /// After save-as, the saved configuration becomes the baseline, and its name and
        /// description are written one after another to the controller's Info parameters. Failures
        /// are only tracked, with no dialog.
        /// </summary>
        private async void OnCloseSaveAsPresetConfiguration(Configuration savedConfig)
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                PreviousConfiguration = savedConfig;

                // Gleiche Configuration auf den Controller schreiben.
                var currentConfigurationInfo = ActiveController.Configuration.Info;
                await currentConfigurationInfo.Name.SetAsync(PreviousConfiguration.Name);
                await currentConfigurationInfo.Description.SetAsync(PreviousConfiguration.Description);
                RaiseAllPropertiesChanged();
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, nameof(CurrentConfigurationViewModel), nameof(OnCloseSaveAsPresetConfiguration));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Renaming with unsaved changes needs confirmation, and declining returns false without
        /// renaming. After a successful rename, base.SaveAsync is called directly, which bypasses
        /// the preset save-as branch of this class's SaveAsync.
        /// </summary>
        protected override async Task<bool> OnEditNameAsync()
        {
            if (IsConfigurationModified)
            {
                var config = new ConfirmConfig()
                {
                    Message = "Changing the name while having changes (*) will implicitly save all changes. Do you want to continue?",
                    Title = "Warning",
                    OkText = AppResources.Ok,
                    CancelText = AppResources.Cancel
                };

                if (!await _userDialogs.ConfirmAsync(config))
                {
                    return false;
                }
            }

            if (await base.OnEditNameAsync())
            {
                await base.SaveAsync();
                return true;
            }

            return false;
        }
    }
}
