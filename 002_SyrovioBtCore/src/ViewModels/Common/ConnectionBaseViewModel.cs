/*
 * Base view model for screens that work with the connected controller. It gets the controller
 * manager and the app configuration service, and turns aggregated controller events into
 * property-change notifications. Almost every binding property is worked out on each read from
 * BleControllerManager.ActiveController, so nothing is cached and a null controller gives defaults
 * such as false, 0 or Offline. Feature flags come from the configuration service instead, and the
 * IsAppShowed properties also need the matching app feature. Cleanup removes the subscriptions
 * made in the constructor.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Utils;
using Prism.Events;
using Prism.Mvvm;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Services;

namespace Syrovio.Bt.Core.ViewModels.Common
{
    /// <summary>
    /// This ViewModel provides properties and methods that every ViewModel
    /// should have dealing with connection to a device.
    /// Derive from this ViewModel if you need to have something to do with
    /// a connected device.
    /// </summary>
    public abstract class ConnectionBaseViewModel : BaseViewModel
    {
        protected readonly IBleControllerManager BleControllerManager;
        protected readonly IAppConfigurationService AppConfigurationService;

        protected ConnectionBaseViewModel()
            : base()
        {
            // The services are resolved once here. ActiveController is not stored but read through
            // the manager each time, so a change of active controller shows up at the next
            // notification.
            BleControllerManager = ServiceUtils.GetService<IBleControllerManager>();

            AppConfigurationService = ServiceUtils.GetService<IAppConfigurationService>();

            // Each subscription maps a controller event to a refresh of the property whose getter
            // reads that state; the base handlers do not use the PcsParameter payload.
            EventAggregator.Subscribe<NumberOfLightSensorsChangedEvent, PcsParameter>(OnNumberOfLightSensorsChanged);
            EventAggregator.Subscribe<LightSensorPresentChangedEvent, PcsParameter>(OnLightSensorPresentChanged);
            EventAggregator.Subscribe<TwPresentStatusChangedEvent, PcsParameter>(OnTwPresentStatusChanged);
            EventAggregator.Subscribe<GroupingStateChangedEvent, PcsParameter>(OnGroupingStateChanged);
            EventAggregator.Subscribe<AddressingRunningChangedEvent, PcsParameter>(OnAddressingRunningChanged);
            // A connection change refreshes every property, because almost all of them depend on
            // the active controller and its state.
            EventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnActiveControllerConnectionStateChangedAsync);
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>((obj) => OnPresentationModeChanged());
        }

        /// <summary>
        /// Override this method in case that you want get notified about connection state change
        /// </summary>
        protected virtual void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            // An override that does not call this base method leaves bindings showing the old
            // connection state.
            this.RaiseAllPropertiesChanged();
        }

        private void OnPresentationModeChanged()
        {
            this.RaisePropertyChanged("IsPresentationMode");
        }

        public override Task Cleanup()
        {
            // Removes the subscriptions added in the constructor before the base cleanup runs.
            EventAggregator.UnsubscribeAll();
            return base.Cleanup();
        }

        public virtual void OnNumberOfLightSensorsChanged(PcsParameter obj)
        {
            // Each string passed to RaisePropertyChanged must match a property name exactly, or
            // bindings to that property are not refreshed.
            base.RaisePropertyChanged("NumberOfLightSensors");
        }

        public virtual void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.RaisePropertyChanged("LightSensorPresent");
        }

        public virtual void OnTwPresentStatusChanged(PcsParameter obj)
        {
            base.RaisePropertyChanged("HasTunableWhite");
        }

        public virtual void OnGroupingStateChanged(PcsParameter obj)
        {
            base.RaisePropertyChanged("GroupingEnabled");
        }

        public virtual void OnAddressingRunningChanged(PcsParameter obj)
        {
            base.RaisePropertyChanged("AddressingRunning");
        }

        #region Binding Properties

        public bool IsDemoMode
        {
            get
            {
                return ActiveController != null && ActiveController.State == ControllerState.Demo;
            }
        }

        /// <summary>
        /// A missing controller counts as offline; a Demo controller does not.
        /// </summary>
        public bool IsCurrentControllerOffline
        {
            get
            {
                return ActiveController == null || ActiveController.State == ControllerState.Offline;
            }
        }

        public bool IsCurrentControllerOnline
        {
            get
            {
                // True for Online or Demo, so a demo controller behaves as connected; with no
                // controller, the null-conditional comparison is false.
                return ActiveController?.State == ControllerState.Online || IsDemoMode;
            }
        }

        public bool IsCurrentDeviceInDemoMode
        {
            get
            {
                return ActiveController?.State == ControllerState.Demo;
            }
        }

        protected IBleController ActiveController
        {
            get
            {
                return BleControllerManager.ActiveController;
            }
        }

        public ControllerState CurrentDeviceState
        {
            get
            {
                // Falls back to Offline when no controller is active, which matches
                // IsCurrentControllerOffline.
                return ActiveController?.State ?? ControllerState.Offline;
            }
        }

        protected ControllerInfo CurrentControllerInfo
        {
            get
            {
                // Null when no controller is active, so derived classes must check before using
                // it.
                return ActiveController?.ControllerInfo;
            }
        }

        public bool IsPresentationMode
        {
            get
            {
                // False with no controller; refreshed through OnPresentationModeChanged when
                // PresentationModeChangedEvent arrives.
                return ActiveController?.IsPresentationModeActive ?? false;
            }
        }

        public bool HasSwitch
        {
            get
            {
                // These checks use the controller's own command support, unlike the Is...Supported
                // properties below, which ask the configuration service.
                return ActiveController != null && ActiveController.IsOnOffCmdSupported;
            }
        }

        public bool HasDimming
        {
            get
            {
                return ActiveController != null && ActiveController.IsDimmingCmdSupported;
            }
        }

        public bool HasTunableWhite
        {
            get
            {
                // Needs tunable white command support, then one of three cases: grouping
                // unsupported and any tunable white ballast present; grouping supported but
                // disabled and any such ballast present; or grouping enabled and the selected
                // group's command type equal to TunnableWhite. With grouping enabled, the ballast
                // check is skipped and only the selected group decides. Grouping support here is
                // read from the controller, not from IsGroupingSupported.
                return ActiveController != null && ActiveController.IsTunableWhiteCmdSupported &&
                        ((!ActiveController.IsGroupingSupported && ActiveController.HasAnyTunableWhiteBallast)
                        || (ActiveController.IsGroupingSupported &&
                                ((!ActiveController.IsGroupingEnabled && ActiveController.HasAnyTunableWhiteBallast)
                                    || (ActiveController.IsGroupingEnabled && ActiveController.GroupsManager.SelectedGroup.CommandType == Models.Enums.CommandsType.TunnableWhite))));
            }
        }

        public int NumberOfLightSensors
        {
            get
            {
                return ActiveController?.NumberOfLightSensors ?? 0;
            }
        }

        public bool LightSensorPresent
        {
            get
            {
                // Reads the live-data flag rather than HasLightSensor, and only the Yes value
                // counts as present.
                return ActiveController != null && ActiveController.LiveData.LightSensorPresent == ControllerCommunication.Controller.LightSensorPresent.Yes;
            }
        }

        public virtual bool HasLightSensor
        {
            get
            {
                // Comes from the controller rather than from live data; virtual so that derived
                // view models can replace it.
                return ActiveController?.HasLightSensor ?? false;
            }
        }

        public bool GroupingEnabled
        {
            get
            {
                // Refreshed by OnGroupingStateChanged; false when no controller is active.
                return ActiveController?.IsGroupingEnabled ?? false;
            }
        }

        public bool AddressingRunning
        {
            get
            {
                return ActiveController?.IsAddressingRunning ?? false;
            }
        }

        public bool IsGroupingSupported
        {
            get
            {
                // Feature flags are answered by the configuration service and do not check whether
                // a controller is connected.
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Grouping);
            }
        }

        public bool IsDimmingSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Dimming);
            }
        }

        public bool IsTunableWhiteSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.TunableWhite);
            }
        }

        public bool IsDaliParametersSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.DaliParameters);
            }
        }

        public bool IsStoreLrSetPointViaPushButtonSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.StoreLrSetPointViaPushButton);
            }
        }

        public bool IsScenesSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Scenes);
            }
        }

        public bool IsRtcSuppportedByController
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Rtc);
            }
        }

        public bool IsHclSuppportedByController
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Hcl);
            }
        }

        public bool IsTimerSuppportedByController
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Timer);
            }
        }

        public bool IsInputDeviceListSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InputDeviceList);
            }
        }

        public bool IsInpDevAdvancedListViewSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InputDevicesListAdvanced);
            }
        }

        public bool IsInpDevAdvancedConfigurationPbcSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InpDevAdvancedConfigurationPbc);
            }
        }

        public bool IsInpDevAdvancedConfigurationPdSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InpDevAdvancedConfigurationPd);
            }
        }

        public bool IsInpDevAdvancedConfigurationLsSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InpDevAdvancedConfigurationLs);
            }
        }

        public bool IsIntegratedInputDeviceAdvancedConfigurationSupported
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration);
            }
        }

        protected bool IsLrGroupSupportedByController
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.NewLrManagement);
            }
        }

        protected bool IsLightServiceGroupcastCmdWithBitmaskAddressSupportedByController
        {
            get
            {
                return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.LightServiceGroupcastCommandWithBitmaskAddress);
            }
        }

        public bool IsAppShowedDiagnostic
        {
            get
            {
                // Only the app feature is checked here; the other IsAppShowed properties also need
                // the controller feature.
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.DiagnosticBoxVisible);
            }
        }
        public bool IsAppShowedConfHcl
        {
            get
            {
                // Both the controller feature and the app feature must be on for the submenu to
                // show.
                return IsHclSuppportedByController && AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfHcl);
            }
        }
        public bool IsAppShowedConfTimer
        {
            get
            {
                return IsTimerSuppportedByController && AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfTimer);
            }
        }

        public bool IsAppShowedDevAdvancedConfigurationPbc
        {
            get
            {
                return IsInpDevAdvancedConfigurationPbcSupported && AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.InpDevAdvancedConfigurationPbc);
            }
        }
        /// <summary>
        /// Actual light sensor value
        /// </summary>
        protected int LsActualLevel
        {
            get
            {
                return ActiveController?.LiveData.ActualLightSensorValue ?? 0;
            }
        }

        /// <summary>
        /// Minimum light sensor value (background light value)
        /// </summary>
        protected int LsMinValue
        {
            get
            {
                // -10 is returned when no controller is active, and LsMaxValue treats that value
                // as missing.
                return ActiveController?.LiveData.SensorBackgroundLight ?? -10;
            }
        }

        /// <summary>
        /// Difference between the minimum and maximum value of the light sensor (the reference value)
        /// </summary>
        protected int LsDeltaValue
        {
            get
            {
                // -10 without a controller, the same marker that LsMinValue uses.
                return ActiveController?.LiveData.SensorReferenceValue ?? -10;
            }
        }

        /// <summary>
        /// Maximum light sensor value
        /// </summary>
        protected int LsMaxValue
        {
            get
            {
                // Adds background and reference, e.g. 20 + 300 = 320. When the reference reads
                // -10, including when no controller is active, 0 is returned instead of a sum.
                if (LsDeltaValue != -10)
                {
                    return LsMinValue + LsDeltaValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Calculated light regulation value
        /// </summary>
        protected int LrRegulationValue
        {
            get
            {
                // 0 when no controller is active.
                return ActiveController?.LiveData.CalculatedRegulationValue ?? 0;
            }
        }

        #endregion

        /// <summary>
        /// General forms of the feature properties above, for callers that choose the feature at
        /// run time.
        /// </summary>
        public bool IsSupportedByController(ControllerFeaturesType ctrlFeatType)
        {
            return AppConfigurationService.IsControllerFeatureSupported(ctrlFeatType);
        }

        public bool IsSupportedByApp(AppFeaturesType appFeatType)
        {
            return AppConfigurationService.IsAppFeatureSupported(appFeatType);
        }
    }
}
