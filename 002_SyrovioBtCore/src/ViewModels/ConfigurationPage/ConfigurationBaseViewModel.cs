/*
 * Drives the screen that edits one controller configuration. Each setting of a Configuration is
 * wrapped in a ConfigurationModifyProperty made by the abstract CreateModifyProperty, and
 * ConfigureModifyProperty files a wrapper under a group name in a shared dictionary. The
 * constructor only prepares picker lists and sub view models. Start must then build the wrappers,
 * subscribe to them and set the expert-settings flags, in that order. When a wrapper's IsModified
 * flips, ModifyPropertyChanged raises the matching group flag and re-queries the save command, and
 * saving writes through IConfigurationDataStore: an insert on the first save, an update after
 * that.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Syrovio.Bt.Core.ViewModels.Hcl;
using Syrovio.Bt.Core.ViewModels.InputDeviceList;
using Syrovio.Bt.Core.ViewModels.Swarm;
using Syrovio.Bt.Core.ViewModels.TimerScheduler;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    /// <summary>
    /// Subclasses supply wrapper creation (CreateModifyProperty), basis configuration selection and
    /// the abstract visibility and save flags. Change tracking, linked-setting callbacks, expert
    /// settings and saving are implemented here.
    /// </summary>
    public abstract class ConfigurationBaseViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Used for preset checks and for persisting. SaveAsync inserts through it on the first
        /// save and updates through it afterwards.
        /// </summary>
        protected readonly IConfigurationDataStore ConfigurationDataStore;

        /// <summary>
        /// Stored copy of the configuration. Null means nothing has been saved yet, which turns the
        /// next save into an insert of a clone of CurrentConfiguration instead of an update.
        /// </summary>
        private Configuration _previousConfiguration;
        private bool _showAdvancedParameters = false;
        /// <summary>
        /// Bounds for Tolerance. The SwitchOffLimit getter keeps the switch-off limit between
        /// switch-on limit + 5 and switch-on limit + 250, and UpdateTolerance clamps a derived
        /// tolerance to the same range.
        /// </summary>
        private const int ToleranceMinValue = 5;
        private const int ToleranceMaxValue = 250;
        /// <summary>
        /// Last switch-off limit, stored by the SwitchOffLimit getter or by its setter.
        /// UpdateTolerance derives the new tolerance from it, and the setter compares against it to
        /// skip unchanged writes.
        /// </summary>
        private int _switchOffLimit;
        private Configuration _currentConfiguration;
        private bool _showLightSensorParameters;
        private bool _showPresenceDetectionParameters;
        /// <summary>
        /// Becomes true only after SetExpertSettingsFlags has run. Until then the min, max and
        /// standby level callbacks never copy group 1 values, so level changes made before that
        /// point leave groups 2 to 4 as they are.
        /// </summary>
        private bool _expertSettingsFlagSet;

        /// <summary>
        /// Maps every registered wrapper to its group name, which is empty when it is registered
        /// without a group. IsGroupModified scans it, ModifyPropertyChanged looks up which group
        /// flag to raise, and EnsureAllPropertiesAreSubscribed and Cleanup attach and detach the
        /// handler for all of its keys.
        /// </summary>
        private readonly IDictionary<IModifyProperty, string> _modifyPropertyDictionary = new Dictionary<IModifyProperty, string>();

        /// <summary>
        /// Builds only the parts that don't depend on loaded configuration values: picker lists,
        /// the push-button list, sub view models and, when the active controller supports them, the
        /// timer and DALI value collections. The ConfigurationModifyProperty wrappers stay null
        /// until Start calls CreatePropertiesAsync.
        /// </summary>
        protected ConfigurationBaseViewModel(IConfigurationDataStore configurationDataStore)
        {
            ConfigurationDataStore = configurationDataStore;
            Title = AppResources.CurrentConfiguration;

            // Each entry pairs the enum value with the label that CreateVm gets from the matching
            // Utils converter. The order listed here is the order the picker shows.
            StateAfterPowerFailureList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVm(StatesAfterFailure.On),
                CreateVm(StatesAfterFailure.Off),
                CreateVm(StatesAfterFailure.LastState),
                CreateVm(StatesAfterFailure.StandBy),
            };

            SwitchOnModeList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVm(SwitchOnModeState.LastState),
                CreateVm(SwitchOnModeState.Level)
            };

            TwDetectionModeList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVm(TwDetectionModes.Present),
                CreateVm(TwDetectionModes.NotPresent),
                CreateVm(TwDetectionModes.Automatic),
            };

            // Called again from the CurrentConfiguration setter, so the list built here can be
            // replaced later.
            LoadPushButtonBehaviourList();

            // Which sub view models exist depends on the active controller at construction time.
            // BaseSwarmVM stays null when HasSwarm is false and BaseRtcVm stays null when HasRtc
            // is false, while BaseMdVm is always created.
            LoadBaseViewModel();

            // TimersVm stays null when timers are unsupported. Start fills it only under the same
            // SupportTimers check.
            if (SupportTimers)
            {
                TimersVm = new ObservableCollection<TimerViewModel>();
            }

            if (IsDaliParametersSupported)
            {
                DaliValueList = new ObservableCollection<PickerItemViewModel>();
                // The inclusive bound yields 256 entries, each holding i as a byte with its
                // decimal text. For example, 0 gives "0" and 255 gives "255".
                for (int i = 0; i <= 255; i++)
                {
                    DaliValueList.Add(new PickerItemViewModel((byte) i, i.ToString()));
                }
            }

            // The expert-settings flags are set once the configuration is reported loaded. Start
            // sets them itself when the configuration is already loaded at that point.
            EventAggregator.Subscribe<ConfigurationLoadedEvent>(OnConfigurationLoaded);

            // Subclasses can change it through the protected setter. While it is false, the basis
            // configuration button depends on the navigation parameter.
            IsReadOnly = false;

            // Both commands are created eagerly. Each opens the input device list with a
            // device-type filter.
            SetPbcFunctionCommand = new Command(SetPbcFunction);
            SetIpbFunctionCommand = new Command(SetIpbFunction);
        }

        /// <summary>
        /// Subclasses create one wrapper bound to the Configuration member the expression selects.
        /// groupProperty names the group flag the wrapper is counted under, for example
        /// IsLightSensorGroupModified, and onUpdate is the callback handed along, such as
        /// OnSwitchOffDelayValueChanged.
        /// </summary>
        protected abstract ConfigurationModifyProperty<T> CreateModifyProperty<T>(
            Expression<Func<Configuration, T>> propertyExpression,
            Expression<Func<bool>> groupProperty = null,
            Action<T> onUpdate = null);

        /// <summary>
        /// Implemented by subclasses and invoked by SelectBasisConfigurationCommand.
        /// </summary>
        public abstract void SelectBasisConfiguration();

        /// <summary>
        /// In demo mode the configuration counts as loaded without asking the controller. Otherwise
        /// the controller's own flag decides, and a missing controller counts as not loaded.
        /// </summary>
        private bool IsConfigurationLoaded
        {
            get
            {
                if (!IsCurrentDeviceInDemoMode)
                {
                    return ActiveController?.AreConfigurationParametersLoaded ?? false;
                }

                return true;
            }
        }

        private void LoadBaseViewModel()
        {
            if (HasSwarm)
            {
                BaseSwarmVM = new ConfBaseSwarmViewModel();
            }

            if (HasRtc)
            {
                BaseRtcVm = new ConfBaseRtcViewModel();
            }

            BaseMdVm = new ConfBaseMdViewModel();
        }

        /// <summary>
        /// Builds one picker entry from an enum value. The exact runtime type of the value selects
        /// which Utils converter produces the label. Any enum type outside these four throws
        /// ArgumentException, so a new picker list of another enum needs its own branch here.
        /// </summary>
        private static PickerItemViewModel CreateVm(Enum option)
        {
            string optionLabel;
            var type = option.GetType();
            if (type == typeof(PushButtonBehaviours))
            {
                optionLabel = Utils.Utils.ConvertPushButtonBehaviourToString((PushButtonBehaviours) (object) option);
            }
            else if (type == typeof(StatesAfterFailure))
            {
                optionLabel = Utils.Utils.ConvertStateAfterPowerFailureValueToString((StatesAfterFailure) (object) option);
            }
            else if (type == typeof(SwitchOnModeState))
            {
                optionLabel = Utils.Utils.ConvertSwitchOnModeToString((SwitchOnModeState) (object) option);
            }
            else if (type == typeof(TwDetectionModes))
            {
                optionLabel = Utils.Utils.ConvertTwDetectionModeValueToString((TwDetectionModes) (object) option);
            }
            else
            {
                throw new ArgumentException("Invalid argument type", nameof(option));
            }

            return new PickerItemViewModel(option, optionLabel);
        }

        /// <summary>
        /// On and OnOff are always offered. OnOffDimming needs IsDimmingSupported, and
        /// OnOffDimStartStopLr needs IsStoreLrSetPointViaPushButtonSupported. A new collection is
        /// assigned on every call, so views must re-read PushButtonBehaviourList afterwards, which
        /// the CurrentConfiguration setter triggers by raising all properties.
        /// </summary>
        private void LoadPushButtonBehaviourList()
        {
            PushButtonBehaviourList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVm(PushButtonBehaviours.On),
                CreateVm(PushButtonBehaviours.OnOff)
            };
            if (IsDimmingSupported)
                PushButtonBehaviourList.Add(CreateVm(PushButtonBehaviours.OnOffDimming));
            if (IsStoreLrSetPointViaPushButtonSupported)
                PushButtonBehaviourList.Add(CreateVm(PushButtonBehaviours.OnOffDimStartStopLr));
        }

        /// <summary>
        /// Turns the switch-off limit just set back into a tolerance: the limit minus
        /// DayLightRegulationValue, capped at 250 and raised to at least 5. Example with regulation
        /// value 80: a limit of 300 gives 220; a limit of 83 gives 3, stored as 5; a limit of 400
        /// gives 320, capped to 250.
        /// </summary>
        private void UpdateTolerance()
        {
            var value = _switchOffLimit - DayLightRegulationValue.Value;
            if (value > ToleranceMaxValue)
            {
                value = ToleranceMaxValue;
            }

            // A difference of zero or less, as when the limit is at or below the switch-on limit,
            // leaves Tolerance unchanged instead of clamping it to 5.
            if (value > 0)
            {
                // The write is skipped when the unclamped difference already equals Tolerance. The
                // comparison is made before clamping.
                if (value != Tolerance.Value)
                {
                    Tolerance.Value = value > ToleranceMinValue ? (byte) value : (byte) ToleranceMinValue;
                }
            }
        }

        /// <summary>
        /// Creates every wrapper through CreateModifyProperty, naming the group flag each one
        /// belongs to and any change callback, then builds composite wrappers on top of them. Order
        /// matters: the BroadcastOrGroup1 and GroupConfiguration wrappers and the per-group Lr view
        /// models take wrappers that must already exist. An exception stops creation at that point,
        /// so every wrapper after it stays null.
        /// </summary>
        private async Task CreatePropertiesAsync()
        {
            try
            {
                // Name and Description get no group. Their IsModified changes refresh only the
                // overall save state, and IsConfigurationModified checks them directly.
                Name = CreateModifyProperty(info => info.Name);
                Description = CreateModifyProperty(info => info.Description);
                // The broadcast flag and each group's flag share
                // OnDayLightRegulationActiveChanged, so toggling any of them refreshes the
                // dependent descriptions and visibilities.
                DayLightRegulationActive = CreateModifyProperty(parameters => parameters.DayLightRegulation, () =>
                                                                                                             IsLightSensorGroupModified, OnDayLightRegulationActiveChanged);
                DayLightRegulationGroup1Active = CreateModifyProperty(parameters => parameters.DayLightRegulationGroup1, () =>
                                                                                                                         IsLightSensorGroupModified, OnDayLightRegulationActiveChanged);
                DayLightRegulationGroup2Active = CreateModifyProperty(parameters => parameters.DayLightRegulationGroup2, () =>
                                                                                                                         IsLightSensorGroupModified, OnDayLightRegulationActiveChanged);
                DayLightRegulationGroup3Active = CreateModifyProperty(parameters => parameters.DayLightRegulationGroup3, () =>
                                                                                                                         IsLightSensorGroupModified, OnDayLightRegulationActiveChanged);
                DayLightRegulationGroup4Active = CreateModifyProperty(parameters => parameters.DayLightRegulationGroup4, () =>
                                                                                                                         IsLightSensorGroupModified, OnDayLightRegulationActiveChanged);

                // These wrappers are filed under IsLightSensorGroupModified, but that getter
                // counts the auto switch-on and switch-off flags, the offsets, the tolerance and
                // the regulation value only while DayLightRegulationActive is true.
                LightRegulationAutoSwitchOn = CreateModifyProperty(parameters => parameters.LsAutomaticSwitchOn, () =>
                                                                                                                  IsLightSensorGroupModified);
                LightRegulationAutoSwitchOff = CreateModifyProperty(parameters => parameters.LsAutomaticSwitchOff, () =>
                                                                                                                    IsLightSensorGroupModified);
                DayLightRegulationOffsetGroup2 = CreateModifyProperty(parameters => parameters.DayLightRegulationOffsetGroup2, () =>
                                                                                                                         IsLightSensorGroupModified);
                DayLightRegulationOffsetGroup3 = CreateModifyProperty(parameters => parameters.DayLightRegulationOffsetGroup3, () =>
                                                                                                                         IsLightSensorGroupModified);
                DayLightRegulationOffsetGroup4 = CreateModifyProperty(parameters => parameters.DayLightRegulationOffsetGroup4, () =>
                                                                                                                         IsLightSensorGroupModified);
                Tolerance = CreateModifyProperty(parameters => parameters.Tolerance, () => IsLightSensorGroupModified);
                // OnDayLightRegulationValueChanged replaces a zero value with 80.
                DayLightRegulationValue = CreateModifyProperty(parameters => parameters.RegulationValue, () =>
                                                                                                         IsLightSensorGroupModified, OnDayLightRegulationValueChanged);

                // OnMotionDetectionActiveChanged can revert this value or clear the swarm and
                // standby settings. OnSwitchOffDelayValueChanged replaces a zero delay with 1.
                MotionDetectionActive = CreateModifyProperty(parameters => parameters.MotionDetection, () =>
                                                                                                        IsMotionDetectionGroupModified, OnMotionDetectionActiveChanged);
                MdInhibitTime = CreateModifyProperty(parameters => parameters.MdInhibitTime, () =>
                                                                                             IsMotionDetectionGroupModified, OnMdInhibitTimeChanged);
                MotionDetectionAutomaticSwitchOn = CreateModifyProperty(parameters => parameters.MdAutomaticSwitchOn, () =>
                                                                                                                      IsMotionDetectionGroupModified);
                SwitchOffDelayValue = CreateModifyProperty(parameters => parameters.SwitchOffDelayTime, () =>
                                                                                                        IsMotionDetectionGroupModified, OnSwitchOffDelayValueChanged);

                // Standby, power-failure state, min and max levels and the Tw settings are all
                // filed under the advanced settings group. OnStandbyLevelActiveChanged refreshes
                // every bound property.
                ActivateStandbyLevel = CreateModifyProperty(parameters => parameters.StandByLevelState, () =>
                                                                                                        IsAdvancedSettingsGroupModified, OnStandbyLevelActiveChanged);
                StandbyLevel = CreateModifyProperty(parameters => parameters.StandByLevel, () =>
                                                                                           IsAdvancedSettingsGroupModified);
                StandbyLevelGroup1 = CreateModifyProperty(parameters => parameters.StandByLevelGroup1, () =>
                                                                                                       IsAdvancedSettingsGroupModified);
                StandbyLevelGroup2 = CreateModifyProperty(parameters => parameters.StandByLevelGroup2, () =>
                                                                                                       IsAdvancedSettingsGroupModified);
                StandbyLevelGroup3 = CreateModifyProperty(parameters => parameters.StandByLevelGroup3, () =>
                                                                                                       IsAdvancedSettingsGroupModified);
                StandbyLevelGroup4 = CreateModifyProperty(parameters => parameters.StandByLevelGroup4, () =>
                                                                                                       IsAdvancedSettingsGroupModified);
                StandByTime = CreateModifyProperty(parameters => parameters.StandByTime, () =>
                                                                                         IsAdvancedSettingsGroupModified);
                StateAfterPowerFailure = CreateModifyProperty(parameters => parameters.StateAfterPowerFailure, () =>
                                                                                                                IsAdvancedSettingsGroupModified);
                MaxLightLevel = CreateModifyProperty(parameters => parameters.MaxLightLevel, () =>
                                                                                             IsAdvancedSettingsGroupModified);
                MaxLightLevelGroup1 = CreateModifyProperty(parameters => parameters.MaxLightLevelGroup1, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MaxLightLevelGroup2 = CreateModifyProperty(parameters => parameters.MaxLightLevelGroup2, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MaxLightLevelGroup3 = CreateModifyProperty(parameters => parameters.MaxLightLevelGroup3, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MaxLightLevelGroup4 = CreateModifyProperty(parameters => parameters.MaxLightLevelGroup4, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MinLightLevel = CreateModifyProperty(parameters => parameters.MinLightLevel, () =>
                                                                                             IsAdvancedSettingsGroupModified);
                MinLightLevelGroup1 = CreateModifyProperty(parameters => parameters.MinLightLevelGroup1, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MinLightLevelGroup2 = CreateModifyProperty(parameters => parameters.MinLightLevelGroup2, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MinLightLevelGroup3 = CreateModifyProperty(parameters => parameters.MinLightLevelGroup3, () =>
                                                                                                         IsAdvancedSettingsGroupModified);
                MinLightLevelGroup4 = CreateModifyProperty(parameters => parameters.MinLightLevelGroup4, () =>
                                                                                                         IsAdvancedSettingsGroupModified);

                // Both the broadcast and the per-group switch-on modes and levels are filed under
                // the light sensor group. IsLightSensorGroupModified always checks the per-group
                // ones, but checks the broadcast ones only while daylight regulation is off.
                SwitchOnMode = CreateModifyProperty(parameters => parameters.SwitchOnMode, () =>
                                                                                           IsLightSensorGroupModified);
                SwitchOnModeGroup1 = CreateModifyProperty(parameters => parameters.SwitchOnModeGroup1, () =>
                                                                                                       IsLightSensorGroupModified);
                SwitchOnModeGroup2 = CreateModifyProperty(parameters => parameters.SwitchOnModeGroup2, () =>
                                                                                                       IsLightSensorGroupModified);
                SwitchOnModeGroup3 = CreateModifyProperty(parameters => parameters.SwitchOnModeGroup3, () =>
                                                                                                       IsLightSensorGroupModified);
                SwitchOnModeGroup4 = CreateModifyProperty(parameters => parameters.SwitchOnModeGroup4, () =>
                                                                                                       IsLightSensorGroupModified);
                SwitchOnLevel = CreateModifyProperty(parameters => parameters.SwitchOnLevel, () =>
                                                                                             IsLightSensorGroupModified);
                SwitchOnLevelGroup1 = CreateModifyProperty(parameters => parameters.SwitchOnLevelGroup1, () =>
                                                                                                         IsLightSensorGroupModified);
                SwitchOnLevelGroup2 = CreateModifyProperty(parameters => parameters.SwitchOnLevelGroup2, () =>
                                                                                                         IsLightSensorGroupModified);
                SwitchOnLevelGroup3 = CreateModifyProperty(parameters => parameters.SwitchOnLevelGroup3, () =>
                                                                                                         IsLightSensorGroupModified);
                SwitchOnLevelGroup4 = CreateModifyProperty(parameters => parameters.SwitchOnLevelGroup4, () =>
                                                                                                         IsLightSensorGroupModified);

                // OnUpdateTwMode mirrors the chosen mode into demo live data and refreshes
                // AreMinMaxTwShown.
                TwDetectionMode = CreateModifyProperty(parameters => parameters.TwDetectionMode, () =>
                                                                                                 IsAdvancedSettingsGroupModified, OnUpdateTwMode);
                MaxTwLevel = CreateModifyProperty(parameters => parameters.MaxTwLevel, () =>
                                                                                       IsAdvancedSettingsGroupModified);
                MinTwLevel = CreateModifyProperty(parameters => parameters.MinTwLevel, () =>
                                                                                       IsAdvancedSettingsGroupModified);

                PushButtonBehaviour = CreateModifyProperty(parameters => parameters.PushButtonBehaviour, () =>
                                                                                                           IsPushButtonBehavioursGroupModified, OnPushButtonBehaviorChanged);
                // Without IsIntegratedInputDeviceAdvancedConfigurationSupported this wrapper is
                // never created and stays null, so code that reads it must check the same flag.
                if (IsIntegratedInputDeviceAdvancedConfigurationSupported)
                    IntegratedPushButtonBehaviour = CreateModifyProperty(parameters => parameters.IntegratedPushButtonBehaviour, () =>
                                                                                                                                IsPushButtonBehavioursGroupModified);

                DaliParamSystemFailureLevel = CreateModifyProperty(parameters => parameters.DaliParamSystemFailureLevel, () =>
                                                                                                                         IsDaliParametersGroupModified);

                DaliParamPowerOnLevel = CreateModifyProperty(parameters => parameters.DaliParamPowerOnLevel, () =>
                                                                                                             IsDaliParametersGroupModified);

                // The grouping, HclCurve1, scenes and swarm flags have explicit getters below that
                // list their wrappers directly instead of scanning the dictionary.
                GroupingEnabled = CreateModifyProperty(parameters => parameters.GroupingEnabled, () =>
                                                                                                 IsGroupingGroupModified);
                Group1Name = CreateModifyProperty(parameters => parameters.Group1Name, () =>
                                                                                       IsGroupingGroupModified);
                Group2Name = CreateModifyProperty(parameters => parameters.Group2Name, () =>
                                                                                       IsGroupingGroupModified);
                Group3Name = CreateModifyProperty(parameters => parameters.Group3Name, () =>
                                                                                       IsGroupingGroupModified);
                Group4Name = CreateModifyProperty(parameters => parameters.Group4Name, () =>
                                                                                       IsGroupingGroupModified);
                HclCurve1 = CreateModifyProperty(x => x.HclCurve1, () =>
                                                       IsHclCurveSettingsGroupModified);
                Scenes = CreateModifyProperty(x => x.Scenes, () =>
                                                                 IsScenesGroupModified);

                // OnSwarmEnableChange may ask the user to turn on motion detection, or may switch
                // swarm back off.
                SwarmEnabled = CreateModifyProperty(parameters => parameters.SwarmEnable, () =>
                                                                                          IsSwarmSettingsGroupModified, OnSwarmEnableChange);
                SwarmArea = CreateModifyProperty(parameters => parameters.SwarmArea, () =>
                                                                                     IsSwarmSettingsGroupModified);
                SwarmRoom = CreateModifyProperty(parameters => parameters.SwarmRoom, () =>
                                                                                     IsSwarmSettingsGroupModified);
                SwarmZone = CreateModifyProperty(parameters => parameters.SwarmZone, () =>
                                                                                     IsSwarmSettingsGroupModified);
                SwarmTriggerZones = CreateModifyProperty(parameters => parameters.SwarmTriggerZones, () =>
                                                                                                     IsSwarmSettingsGroupModified);
                SwarmMdCmd = CreateModifyProperty(parameters => parameters.SwarmMdCmd, () =>
                                                                                       IsSwarmSettingsGroupModified);
                SwarmCentralOnCmd = CreateModifyProperty(parameters => parameters.SwarmCentralOnCmd, () =>
                                                                                                     IsSwarmSettingsGroupModified);
                SwarmCentralOffCmd = CreateModifyProperty(parameters => parameters.SwarmCentralOffCmd, () =>
                                                                                                       IsSwarmSettingsGroupModified);
                SwarmRepeatMessage = CreateModifyProperty(parameters => parameters.SwarmRepeatMessage, () =>
                                                                                                       IsSwarmSettingsGroupModified);
                SwarmRtcSync = CreateModifyProperty(parameters => parameters.SwarmRtcSync, () =>
                                                                                                       IsSwarmSettingsGroupModified);

                // Each wrapper is given the broadcast wrapper, the group 1 wrapper and
                // ActiveController. The level wrappers also take the callbacks that may copy group
                // 1 into the other groups.
                DayLightRegulationActiveBroadcastOrGroup1 =
                    new BroadcastOrGroup1ModifyProperty<bool>(DayLightRegulationActive, DayLightRegulationGroup1Active,                    ActiveController);
                SwitchOnModeBroadcastOrGroup1 =
                    new BroadcastOrGroup1ModifyProperty<byte>(SwitchOnMode, SwitchOnModeGroup1, ActiveController);
                SwitchOnLevelBroadcastOrGroup1 = new BroadcastOrGroup1ModifyProperty<byte>(SwitchOnLevel, SwitchOnLevelGroup1, ActiveController);
                StandbyLevelBroadcastOrGroup1 = new BroadcastOrGroup1ModifyProperty<byte>(StandbyLevel, StandbyLevelGroup1, ActiveController,
                    OnStandByLevelChanged);
                // Collects the four group wrappers so that the expert-settings flag and the
                // copying of group 1 to the other groups act on all of them together.
                StandbyLevelGroupConfigurationProperty = new GroupConfigurationProperty<byte>
                    (new List<ConfigurationModifyProperty<byte>>
                    {
                        StandbyLevelGroup1,
                        StandbyLevelGroup2,
                        StandbyLevelGroup3,
                        StandbyLevelGroup4
                    }, ActiveController);

                MaxLightLevelBroadcastOrGroup1 = new BroadcastOrGroup1ModifyProperty<byte>(MaxLightLevel, MaxLightLevelGroup1,
                    ActiveController, OnMaxLightLevelChanged);
                MaxLightLevelGroupConfigurationProperty = new GroupConfigurationProperty<byte>(new List<ConfigurationModifyProperty<byte>>
                {
                    MaxLightLevelGroup1,
                    MaxLightLevelGroup2,
                    MaxLightLevelGroup3,
                    MaxLightLevelGroup4
                }, ActiveController);

                MinLightLevelBroadcastOrGroup1 = new BroadcastOrGroup1ModifyProperty<byte>(MinLightLevel, MinLightLevelGroup1,
                    ActiveController, OnMinLightLevelChanged);
                MinLightLevelGroupConfigurationProperty = new GroupConfigurationProperty<byte>(new List<ConfigurationModifyProperty<byte>>
                {
                    MinLightLevelGroup1,
                    MinLightLevelGroup2,
                    MinLightLevelGroup3,
                    MinLightLevelGroup4,
                }, ActiveController);

                // Only groups 2 to 4 get their own Lr group view model. Group 1 is reached through
                // the broadcast-or-group-1 daylight regulation wrapper passed as the second
                // argument. The HasMotionSensor lambda makes each view model read the current
                // value rather than a copy taken here.
                ConfBaseLrGroupsViewModels = new ObservableCollection<ConfBaseLrGroupsViewModel>
                {
                    new ConfBaseLrGroupsViewModel
                        (2, DayLightRegulationActiveBroadcastOrGroup1, DayLightRegulationGroup2Active, DayLightRegulationOffsetGroup2, 
                            HclCurve1, SwitchOnModeGroup2, SwitchOnModeList, SwitchOnLevelGroup2, 
                            () => HasMotionSensor),
                    new ConfBaseLrGroupsViewModel
                        (3, DayLightRegulationActiveBroadcastOrGroup1, DayLightRegulationGroup3Active, DayLightRegulationOffsetGroup3, 
                            HclCurve1, SwitchOnModeGroup3, SwitchOnModeList, SwitchOnLevelGroup3, 
                            () => HasMotionSensor),
                    new ConfBaseLrGroupsViewModel
                        (4, DayLightRegulationActiveBroadcastOrGroup1, DayLightRegulationGroup4Active, DayLightRegulationOffsetGroup4, 
                            HclCurve1, SwitchOnModeGroup4, SwitchOnModeList, SwitchOnLevelGroup4, 
                            () => HasMotionSensor)
                };
            }
            catch (Exception ex)
            {
                // Logging the error and showing it in a dialog, instead of rethrowing, lets Start
                // go on to EnsureAllPropertiesAreSubscribed with whatever wrappers were created.
                Logger.Current.Exception(nameof(CreatePropertiesAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Handler for ConfigurationLoadedEvent. It reads the group configuration properties, so
        /// CreatePropertiesAsync must already have assigned them.
        /// </summary>
        private void OnConfigurationLoaded()
        {
            SetExpertSettingsFlags();
        }

        /// <summary>
        /// Callback passed to MinLightLevelBroadcastOrGroup1. Group 1 is copied to groups 2 to 4
        /// only when all four conditions hold: the flags are set, grouping is active on the
        /// controller, expert settings are off for this parameter, and the configuration is loaded.
        /// With expert settings on, each group keeps its own value. The group flag is refreshed in
        /// every case.
        /// </summary>
        private void OnMinLightLevelChanged(byte obj)
        {
            if (_expertSettingsFlagSet && IsGroupingActive && !MinLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled &&
                IsConfigurationLoaded)
            {
                MinLightLevelGroupConfigurationProperty.PropagateGroup1ValueToAllOtherGroups();
            }

            RaisePropertyChanged(() => IsMinLightLevelGroupModified);
        }

        /// <summary>
        /// Same rule as OnMinLightLevelChanged, applied to the maximum light level and its group
        /// configuration property.
        /// </summary>
        private void OnMaxLightLevelChanged(byte obj)
        {
            if (_expertSettingsFlagSet && IsGroupingActive && !MaxLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled &&
                IsConfigurationLoaded)
            {
                MaxLightLevelGroupConfigurationProperty.PropagateGroup1ValueToAllOtherGroups();
            }

            RaisePropertyChanged(() => IsMaxLightLevelGroupModified);
        }

        /// <summary>
        /// Same rule as OnMinLightLevelChanged, applied to the standby level and its group
        /// configuration property.
        /// </summary>
        private void OnStandByLevelChanged(byte obj)
        {
            if (_expertSettingsFlagSet && IsGroupingActive && !StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled &&
                IsConfigurationLoaded)
            {
                StandbyLevelGroupConfigurationProperty.PropagateGroup1ValueToAllOtherGroups();
            }

            RaisePropertyChanged(() => IsStandbyLevelGroupModified);
        }

        /// <summary>
        /// Refreshes everything that depends on daylight regulation or HclCurve1, then publishes
        /// RaiseDayLightRegulationGroupsPropertyChangedEvent for subscribers elsewhere. Because
        /// this is an async void method, callers continue before these notifications finish.
        /// </summary>
        private async void RaiseDaylightRegulationPropertiesChanged()
        {
            // Raises the name "Value" on this view model itself, not on any wrapper.
            await RaisePropertyChanged("Value");
            await RaisePropertyChanged(() => DaylightRegulationDescription);
            await RaisePropertyChanged(() => IsDayLightRegulationValueShown);
            await RaisePropertyChanged(() => IsAutoCalibrateShown);
            await RaisePropertyChanged(() => IsGroupLightRegulationConfigurationShown);
            await RaisePropertyChanged(() => IsStartWithConfigurationVisibleBroadcastOrGroup1);
            EventAggregator.Publish<RaiseDayLightRegulationGroupsPropertyChangedEvent>();
        }

        /// <summary>
        /// Enabling swarm while motion detection is off asks the user first. Yes turns motion
        /// detection on, and No sets SwarmEnabled back to false; that write re-enters this method
        /// with false, which does nothing. Disabling swarm, or enabling it with motion detection
        /// already on, takes no action here.
        /// </summary>
        protected virtual async void OnSwarmEnableChange(bool enabled)
        {
            if (enabled && !MotionDetectionActive.Value)
            {
                if(await UserDialogs.ConfirmAsync(AppResources.SwarmEnableQuestion, "", AppResources.Yes, AppResources.No))
                {
                    MotionDetectionActive.Value = true;
                }
                else
                {
                    SwarmEnabled.Value = false;
                }

                await RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Virtual so that subclasses can add work. The base version only refreshes the dependent
        /// properties.
        /// </summary>
        protected virtual void OnDayLightRegulationActiveChanged(bool isLrActive)
        {
            RaiseDaylightRegulationPropertiesChanged();
        }

        /// <summary>
        /// A delay of zero is replaced by 1. The write re-enters this callback with 1 and stops
        /// there.
        /// </summary>
        private void OnSwitchOffDelayValueChanged(ushort value)
        {
            if (value == 0)
               SwitchOffDelayValue.Value = 1;
        }

        private void OnMdInhibitTimeChanged(ushort value)
        {
        }

        /// <summary>
        /// Zero is replaced by 80. The write re-enters this method with 80, which it leaves alone.
        /// </summary>
        protected virtual void OnDayLightRegulationValueChanged(ushort value)
        {
            if (value == 0)
            {
                DayLightRegulationValue.Value = 80;
            }
        }

        /// <summary>
        /// Only a controller in ControllerState.Demo gets its TwPresent live parameter updated.
        /// Present gives TwPresent.Yes, while NotPresent and Automatic both give TwPresent.Not, and
        /// the change is published as TwPresentStatusChangedEvent. AreMinMaxTwShown is refreshed
        /// for every mode and state.
        /// </summary>
        private async void OnUpdateTwMode(TwDetectionModes twDetectionModes)
        {
            if (ActiveController != null && ActiveController.State == ControllerState.Demo)
            {
                var PresenceDetect = ActiveController.LiveData.GetParameter<TwPresent>(x => x.TwPresent);

                PresenceDetect.Value = twDetectionModes == TwDetectionModes.Present
                    ? TwPresent.Yes
                    : TwPresent.Not;

                EventAggregator.Publish<TwPresentStatusChangedEvent, PcsParameter>(PresenceDetect);
            }

            await RaisePropertyChanged(() => AreMinMaxTwShown);
        }

        private async void OnPushButtonBehaviorChanged(PushButtonBehaviours pushButtonBehaviour)
        {
            await RaisePropertyChanged(() => PushButtonBehaviourDescription);
        }

        /// <summary>
        /// Only switching motion detection off does anything. With swarm on, the user must confirm:
        /// Yes clears SwarmEnabled and ActivateStandbyLevel, and No restores MotionDetectionActive
        /// to true, which re-enters this method with true and does nothing. With swarm off, the
        /// standby level is cleared without asking.
        /// </summary>
        private async void OnMotionDetectionActiveChanged(bool isMotionDetectionActive)
        {
            if (!isMotionDetectionActive)
            {
                if (SwarmEnabled.Value)
                {
                    if (await UserDialogs.ConfirmAsync(AppResources.SwarmDisableMotionDetectionQuestion, "", AppResources.Yes, AppResources.No))
                    {
                        SwarmEnabled.Value = false;
                        ActivateStandbyLevel.Value = false;
                    }
                    else
                    {
                        MotionDetectionActive.Value = true;
                    }

                    await RaiseAllPropertiesChanged();
                }
                else
                {
                    ActivateStandbyLevel.Value = false;
                }
            }
        }

        /// <summary>
        /// The standby toggle affects many bound properties, so all of them are refreshed.
        /// </summary>
        private async void OnStandbyLevelActiveChanged(bool isStandbyLevelActive)
        {
            await RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// True when any wrapper filed under the caller's name is modified. [CallerMemberName]
        /// supplies the calling property's name, such as IsAdvancedSettingsGroupModified, so a
        /// match requires the group string stored by ConfigureModifyProperty to equal that property
        /// name exactly. Wrappers filed with an empty group never match.
        /// </summary>
        private bool IsGroupModified([CallerMemberName] string groupName = "")
        {
            return _modifyPropertyDictionary.Any(kv =>
                                                     kv.Value != null && kv.Value.Equals(groupName) && kv.Key.IsModified);
        }

        /// <summary>
        /// Files the wrapper under the string that ExpressionHelper.GetPropertyName returns for the
        /// group expression, or under an empty string when there is no expression. Dictionary.Add
        /// throws ArgumentException if the same wrapper is filed twice.
        /// </summary>
        protected void ConfigureModifyProperty(
            IModifyProperty property,
            Expression<Func<bool>> groupProperty)
        {
            var propertyGroup = groupProperty != null ? ExpressionHelper.GetPropertyName(groupProperty) : string.Empty;

            _modifyPropertyDictionary.Add(property, propertyGroup);
        }

        /// <summary>
        /// Removing the handler before adding it stops repeated calls from stacking handlers.
        /// Removing a handler that isn't attached has no effect.
        /// </summary>
        protected virtual void EnsureAllPropertiesAreSubscribed()
        {
            foreach (var property in _modifyPropertyDictionary.Keys)
            {
                property.PropertyChanged -= ModifyPropertyChanged;
                property.PropertyChanged += ModifyPropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to IsModified changes; value changes and other names are ignored. It first
        /// raises the group flag filed for the wrapper, which is an empty name for ungrouped ones.
        /// It then re-queries the save command and raises the aggregate flags and SaveCommand, so
        /// the save button tracks each edit.
        /// </summary>
        protected async void ModifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IModifyProperty.IsModified))
            {
                var modifyProperty = sender as IModifyProperty;

                if (modifyProperty != null && _modifyPropertyDictionary.ContainsKey(modifyProperty))
                {
                    var groupName = _modifyPropertyDictionary[modifyProperty];
                    await RaisePropertyChanged(groupName);
                }

                _saveCommand?.ChangeCanExecute();
                await RaisePropertyChanged(() => IsConfigurationModified);
                await RaisePropertyChanged(() => IsSaveNeeded);
                await RaisePropertyChanged(() => CanSave);
                await RaisePropertyChanged(() => SaveCommand);
            }
        }

        /// <summary>
        /// Falls back to ControllerTypes.LuxEyeDali when no configuration is set, so the preset
        /// check still runs against a type.
        /// </summary>
        protected bool IsPresetConfiguration(string name)
        {
            var type = CurrentConfiguration?.Type ?? ControllerTypes.LuxEyeDali;
            return ConfigurationDataStore.IsPresetConfiguration(name, type);
        }

        /// <summary>
        /// Detaches the handler from every wrapper, then runs the caller's OnClose callback if the
        /// parameter supplied one, and only then does the base cleanup.
        /// </summary>
        public override Task Cleanup()
        {
            foreach (var property in _modifyPropertyDictionary.Keys)
            {
                property.PropertyChanged -= ModifyPropertyChanged;
            }

            ClassParameter?.OnClose?.Invoke();
            return base.Cleanup();
        }

        /// <summary>
        /// The order here is required. Wrappers must exist before they are subscribed, and the
        /// group configuration properties must exist before SetExpertSettingsFlags runs. Because
        /// Start is async void, its callers don't wait for any of this.
        /// </summary>
        public override async void Start()
        {
            base.Start();
            await CreatePropertiesAsync();
            EnsureAllPropertiesAreSubscribed();

            // If the configuration is not loaded yet, the ConfigurationLoadedEvent subscription
            // sets the flags later.
            if (IsConfigurationLoaded)
            {
                SetExpertSettingsFlags();
            }

            // Timers are loaded only when HasRtc and SupportTimers are both true. Entries are
            // added only if the controller call returns true, but TimersVm is raised either way.
            if (HasRtc)
            {
                BaseRtcVm.StartRefreshControllerDT();

                if (SupportTimers && ActiveController != null)
                {
                    if (await ActiveController.TimsManager.LoadInitTimersFromControllerAsync())
                    {
                        foreach (var timer in ActiveController.TimsManager.TimersList)
                        {
                            TimersVm.Add(new TimerViewModel { timerData = timer });
                        }
                    }

                    await RaisePropertyChanged(() => TimersVm);
                }
            }
        }

        /// <summary>
        /// Each return to the view resumes the per-group view models when grouping is supported,
        /// and restarts StartRefreshControllerDT when HasRtc is true.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (IsGroupingSupported)
            {
                foreach (var groupVm in ConfBaseLrGroupsViewModels)
                {
                    groupVm.Resumed();
                }
            }

            if (HasRtc)
            {
                BaseRtcVm.StartRefreshControllerDT();
            }
        }

        /// <summary>
        /// Stops the BaseRtcVm refresh and waits one second before the base suspension runs.
        /// Callers of this async void method are not held up by that wait.
        /// </summary>
        public override async void Suspended()
        {
            if (HasRtc)
            {
                BaseRtcVm.StopRefreshControllerDT();
                await Task.Delay(1000);
            }

            base.Suspended();
        }

        /// <summary>
        /// Uses a null check instead of HasRtc, because BaseRtcVm exists only if HasRtc was true
        /// during construction.
        /// </summary>
        public override async Task<bool> Close()
        {
            BaseRtcVm?.StopRefreshControllerDT();
            return await base.Close();
        }

        #region Properties

        /// <summary>
        /// Returns empty text when there is no configuration and "-" for an empty name. Preset
        /// names get their localized profile name, and any other name is returned as stored.
        /// </summary>
        public string CurrentConfigurationName
        {
            get
            {
                if (CurrentConfiguration == null)
                {
                    return string.Empty;
                }

                var name = CurrentConfiguration.Name;

                if (string.IsNullOrEmpty(name))
                {
                    return "-";
                }

                if (!IsPresetConfiguration(name))
                {
                    return name;
                }

                return name.GetLocalizedProfileTypeName();
            }
        }

        /// <summary>
        /// Same rules as CurrentConfigurationName, applied to the description, with the
        /// configuration type also passed to the localization.
        /// </summary>
        public string CurrentConfigurationDescription
        {
            get
            {
                if (CurrentConfiguration == null)
                {
                    return string.Empty;
                }

                var description = CurrentConfiguration.Description;

                if (string.IsNullOrEmpty(description))
                {
                    return "-";
                }

                if (!IsPresetConfiguration(description))
                {
                    return description;
                }

                return description.GetLocalizedProfileTypeDescription(CurrentConfiguration.Type);
            }
        }

        /// <summary>
        /// The "#,##0" format uses the current culture's group separator, so 12345 shows as
        /// "12,345" in an English culture.
        /// </summary>
        public string LightSensorActualValue
        {
            get { return LsActualLevel.ToString("#,##0") ?? ""; }
        }

        /// <summary>
        /// A negative minimum keeps its number and gets an error suffix; for example, -2 becomes
        /// "-2 error".
        /// </summary>
        public string LightSensorMinValue
        {
            get
            {
                if (LsMinValue < 0)
                {
                    return LsMinValue + " error";
                }

                return LsMinValue.ToString("#,##0");
            }
        }

        /// <summary>
        /// Only -1 shows as "-1 error". Any other negative delta shows nothing.
        /// </summary>
        public string LightSensorDeltaValue
        {
            get
            {
                if (LsDeltaValue < 0)
                {
                    if (LsDeltaValue == -1)
                    {
                        return "-1 error";
                    }

                    return "";
                }
                return LsDeltaValue.ToString("#,##0");
            }
        }

        /// <summary>
        /// A maximum of 0 shows as empty text.
        /// </summary>
        public string LightSensorMaxValue
        {
            get
            {
                if (LsMaxValue == 0)
                {
                    return "";
                }

                return LsMaxValue.ToString("#,##0");
            }
        }

        /// <summary>
        /// Positive values show as plain digits. Zero or negative values go through
        /// RegulationValueErrorCode, so 0 shows "0: Unknown error".
        /// </summary>
        public string CalculatedLightRegulationValue
        {
            get
            {
                if (LrRegulationValue > 0)
                {
                    return LrRegulationValue.ToString();
                }

                return RegulationValueErrorCode(LrRegulationValue);
            }
        }

        /// <summary>
        /// Codes -1 to -4 have fixed texts. Any other code, positive ones included, gets the ":
        /// Unknown error" suffix.
        /// </summary>
        public string RegulationValueErrorCode(int errCode)
        {
            switch (errCode)
            {
                case -1:                return "-1: function not supported (ESMS)";
                case -2:                return "-2: light is off";
                case -3:                return "-3: invalid reference value";
                case -4:                return "-4: invalid background light value";
                default:                return errCode + ": Unknown error";
            }
        }

        /// <summary>
        /// A new Command is created on every read. Without an active controller it does nothing.
        /// Otherwise it fetches four live sensor values one after another with GetAsync(true), then
        /// refreshes the five display strings.
        /// </summary>
        public ICommand UpdateLightSensorValueCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (ActiveController == null)
                    {
                        return;
                    }
                    await ActiveController.LiveData.GetParameter<int>(x => x.ActualLightSensorValue).GetAsync(true);
                    await ActiveController.LiveData.GetParameter<int>(x => x.SensorBackgroundLight).GetAsync(true);
                    await ActiveController.LiveData.GetParameter<int>(x => x.SensorReferenceValue).GetAsync(true);
                    await ActiveController.LiveData.GetParameter<int>(x => x.CalculatedRegulationValue).GetAsync(true);

                    await RaisePropertyChanged(() => LightSensorActualValue);
                    await RaisePropertyChanged(() => LightSensorMinValue);
                    await RaisePropertyChanged(() => LightSensorDeltaValue);
                    await RaisePropertyChanged(() => LightSensorMaxValue);
                    await RaisePropertyChanged(() => CalculatedLightRegulationValue);
                });
            }
        }

        /// <summary>
        /// Dimming configurations get the base text plus at most one note. The over-100 note is
        /// added when DayLightRegulationValue exceeds 100; otherwise the error note is added when
        /// the controller's LightRegulationStatus is Error. Switch configurations get a single
        /// fixed text.
        /// </summary>
        public string DayLightRegulationValueDescription
        {
            get
            {
                if (IsDaliDeviceConfiguration)
                {
                    var daylightRegulationValueDescription = AppResources.LightRegulationValueDescription;
                    if (DayLightRegulationValue.Value > 100)
                    {
                        daylightRegulationValueDescription +=
                            "\n\n" + AppResources.LightRegulationValueOver100Description;
                    }
                    else if (ActiveController.LiveData.GetParameter<LightRegulationState>(x => x.LightRegulationStatus).Value == LightRegulationState.Error)
                    {
                        daylightRegulationValueDescription +=
                            "\n\n⚠ " + AppResources.LightRegulationError;
                    }

                    return daylightRegulationValueDescription;
                }

                return AppResources.LightRegulationDescriptionSwitch;
            }
        }

        /// <summary>
        /// Adds a note when HclCurve1 is enabled while daylight regulation is off for broadcast or
        /// group 1. That is the same condition that hides the group Lr configuration.
        /// </summary>
        public string DaylightRegulationDescription
        {
            get
            {
                if (IsDaliDeviceConfiguration)
                {
                    string description = AppResources.DaylightRegulationDescription;
                    if (HclCurve1.Value.Enabled && !DayLightRegulationActiveBroadcastOrGroup1.Value)
                    {
                        description += "\n⚠ " + AppResources.LightRegulationStartWithNotAvailableNote;
                    }
                    return description;
                }

                return AppResources.DaylightRegulationDescriptionSwitch;
            }
        }

        public string AutoSwitchOffDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.AutoSwitchOffDescriptionSwitch;
                }

                return AppResources.AutoSwitchOffDescription;
            }
        }

        public string AutoSwitchOnDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.AutoSwitchOnDescriptionSwitch;
                }

                return AppResources.AutoSwitchOnDescription;
            }
        }

        /// <summary>
        /// Switch configurations get their own text. Dimming configurations choose their text by
        /// HasLightSensor.
        /// </summary>
        public string MotionDetectionDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.MotionDetectionDescriptionSwitch;
                }

                if (!HasLightSensor)
                {
                    return AppResources.MotionDetectionNoSensorDescription;
                }

                return AppResources.MotionDetectionDescription;
            }
        }

        public string SwitchOffDelayDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.SwitchOffDelayDescriptionSwitch;
                }

                return AppResources.SwitchOffDelayDescription;
            }
        }

        public string AutomaticSwitchOnDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.AutomaticSwitchOnDescriptionSwitch;
                }

                return AppResources.AutomaticSwitchOnDescription;
            }
        }

        public string ActivateStandbyLevelDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.ActivateStandbyLevelDescriptionSwitch;
                }

                return AppResources.ActivateStandbyLevelDescription;
            }
        }

        public string StandbyLevelDescription
        {
            get
            {
                return AppResources.StandbyLevelDescription;
            }
        }


        public string MinTwLevelDescription
        {
            get
            {
                return AppResources.MinTwDescription;
            }
        }

        public string MaxTwLevelDescription
        {
            get
            {
                return AppResources.MaxTwDescription;
            }
        }

        public string TwDetectionModeDescription
        {
            get
            {
                return AppResources.TwDetectionDescription;
            }
        }

        public string StandByTimeDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                {
                    return AppResources.StandByTimeDescriptionSwitch;
                }

                return AppResources.StandByTimeDescription;
            }
        }

        public string StateAfterPowerFailureDescription
        {
            get
            {
                return AppResources.StateAfterPowerFailureDescription;
            }
        }

        public string MaxLightLevelDescription
        {
            get
            {
                return AppResources.MaxLightLevelDescription;
            }
        }

        public string MinLightLevelDescription
        {
            get
            {
                return AppResources.MinLightLevelDescription;
            }
        }

        /// <summary>
        /// Shows group 1's switch-on level as a percentage button label; for example, 40 gives "40%
        /// &gt;".
        /// </summary>
        public string SwitchOnLevelGroup1ButtonText
        {
            get { return SwitchOnLevelGroup1.Value + "% >"; }
        }

        /// <summary>
        /// Empty unless the group Lr configuration is shown. When it is shown, the text is
        /// formatted with group number 1.
        /// </summary>
        public string LightRegulationGroup1StartWithDescription
        {
            get
            {
                if (!IsGroupLightRegulationConfigurationShown)
                {
                    return "";
                }
                return string.Format(AppResources.LightRegulationStartWithGroup, "1");
            }
        }

        /// <summary>
        /// Each dimming-capable behaviour has two texts, and StandByTime equal to ushort.MaxValue
        /// (65535) selects the WithInfiniteStandby variant. On has a single text, and any unlisted
        /// value gives an empty string.
        /// </summary>
        public string PushButtonBehaviourDescription
        {
            get
            {
                switch (PushButtonBehaviour.Value)
                {
                    case PushButtonBehaviours.OnOff:
                        if (StandByTime.Value != ushort.MaxValue)
                        {
                            return AppResources.PbOnOffDescription;
                        }

                        return AppResources.PbOnOffWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.OnOffDimming:
                        if (StandByTime.Value != ushort.MaxValue)
                        {
                            return AppResources.PbOnOffDimmingDescription;
                        }

                        return AppResources.PbOnOffDimmingWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.OnOffDimStartStopLr:
                        if (StandByTime.Value != ushort.MaxValue)
                        {
                            return AppResources.PbOnOffDimmingDoublePushDescription;
                        }

                        return AppResources.PbOnOffDimmingDoublePushWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.On:
                        return AppResources.PbOnDescription;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Every wrapper below stays null until CreatePropertiesAsync assigns it in Start. A getter
        /// that reads one earlier, such as IsConfigurationModified, throws NullReferenceException.
        /// </summary>
        public ConfigurationModifyProperty<string> Name { get; set; }

        public ConfigurationModifyProperty<string> Description { get; set; }

        public ConfigurationModifyProperty<bool> DayLightRegulationActive { get; private set; }

        public ConfigurationModifyProperty<bool> DayLightRegulationGroup1Active { get; private set; }

        public ConfigurationModifyProperty<bool> DayLightRegulationGroup2Active { get; private set; }

        public ConfigurationModifyProperty<bool> DayLightRegulationGroup3Active { get; private set; }

        public ConfigurationModifyProperty<bool> DayLightRegulationGroup4Active { get; private set; }

        public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOn { get; private set; }

        public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOff { get; private set; }

        public ConfigurationModifyProperty<byte> DayLightRegulationOffsetGroup2 { get; private set; }

        public ConfigurationModifyProperty<byte> DayLightRegulationOffsetGroup3 { get; private set; }

        public ConfigurationModifyProperty<byte> DayLightRegulationOffsetGroup4 { get; private set; }

        public ConfigurationModifyProperty<byte> Tolerance { get; private set; }

        public ConfigurationModifyProperty<ushort> DayLightRegulationValue { get; private set; }

        public ConfigurationModifyProperty<bool> MotionDetectionActive { get; private set; }

        public ConfigurationModifyProperty<ushort> MdInhibitTime { get; private set; }

        public ConfigurationModifyProperty<bool> MotionDetectionAutomaticSwitchOn { get; private set; }

        public ConfigurationModifyProperty<ushort> SwitchOffDelayValue { get; private set; }

        public ConfigurationModifyProperty<bool> ActivateStandbyLevel { get; private set; }

        public ConfigurationModifyProperty<byte> StandbyLevel { get; private set; }
         
        public ConfigurationModifyProperty<byte> StandbyLevelGroup1 { get; private set; }
         
        public ConfigurationModifyProperty<byte> StandbyLevelGroup2 { get; private set; }
         
        public ConfigurationModifyProperty<byte> StandbyLevelGroup3 { get; private set; }
         
        public ConfigurationModifyProperty<byte> StandbyLevelGroup4 { get; private set; }

        public ConfigurationModifyProperty<ushort> StandByTime { get; private set; }

        public ConfigurationModifyProperty<StatesAfterFailure> StateAfterPowerFailure { get; private set; }

        public ConfigurationModifyProperty<byte> MaxLightLevel { get; private set; }

        public ConfigurationModifyProperty<byte> MaxLightLevelGroup1 { get; private set; }

        public ConfigurationModifyProperty<byte> MaxLightLevelGroup2 { get; private set; }

        public ConfigurationModifyProperty<byte> MaxLightLevelGroup3 { get; private set; }

        public ConfigurationModifyProperty<byte> MaxLightLevelGroup4 { get; private set; }

        public ConfigurationModifyProperty<byte> MinLightLevel { get; private set; }

        public ConfigurationModifyProperty<byte> MinLightLevelGroup1 { get; private set; }

        public ConfigurationModifyProperty<byte> MinLightLevelGroup2 { get; private set; }

        public ConfigurationModifyProperty<byte> MinLightLevelGroup3 { get; private set; }

        public ConfigurationModifyProperty<byte> MinLightLevelGroup4 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnMode { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnModeGroup1 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnModeGroup2 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnModeGroup3 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnModeGroup4 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnLevel { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnLevelGroup1 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnLevelGroup2 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnLevelGroup3 { get; private set; }

        public ConfigurationModifyProperty<byte> SwitchOnLevelGroup4 { get; private set; }

        public ConfigurationModifyProperty<TwDetectionModes> TwDetectionMode { get; private set; }

        public ConfigurationModifyProperty<ushort> MaxTwLevel { get; private set; }

        public ConfigurationModifyProperty<ushort> MinTwLevel { get; private set; }

        public ConfigurationModifyProperty<PushButtonBehaviours> PushButtonBehaviour { get; private set; }

        public ConfigurationModifyProperty<IpbFunctionalSet> IntegratedPushButtonBehaviour { get; private set; }

        public ConfigurationModifyProperty<byte> DaliParamSystemFailureLevel { get; private set; }

        public ConfigurationModifyProperty<byte> DaliParamPowerOnLevel { get; private set; }
         
        public ConfigurationModifyProperty<bool> GroupingEnabled { get; private set; }
         
        public ConfigurationModifyProperty<string> Group1Name { get; private set; }

        public ConfigurationModifyProperty<string> Group2Name { get; private set; }

        public ConfigurationModifyProperty<string> Group3Name { get; private set; }

        public ConfigurationModifyProperty<string> Group4Name { get; private set; }

        public ConfigurationModifyProperty<HclCurve> HclCurve1 { get; private set; }

        public ConfigurationModifyProperty<Scenes> Scenes { get;  set; }

        public ConfigurationModifyProperty<bool> SwarmEnabled { get; private set; }

        public ConfigurationModifyProperty<byte> SwarmArea { get; private set; }

        public ConfigurationModifyProperty<byte> SwarmRoom { get; private set; }

        public ConfigurationModifyProperty<byte> SwarmZone { get; private set; }

        public ConfigurationModifyProperty<uint> SwarmTriggerZones { get; private set; }

        public ConfigurationModifyProperty<SwarmCommands> SwarmMdCmd { get; private set; }

        public ConfigurationModifyProperty<SwarmCommands> SwarmCentralOnCmd { get; private set; }

        public ConfigurationModifyProperty<SwarmCommands> SwarmCentralOffCmd { get; private set; }

        public ConfigurationModifyProperty<bool> SwarmRepeatMessage { get; private set; }

        public ConfigurationModifyProperty<bool> SwarmRtcSync { get; private set; }

        /// <summary>
        /// Supplied by subclasses. IsSaveNeeded feeds CanSave, and through it the save command.
        /// </summary>
        public abstract bool IsSaveNeeded { get; }

        public abstract bool AreMinMaxTwShown { get; }

        public abstract bool IsDayLightRegulationValueShown { get; }

        public abstract bool HasMotionSensor { get; }

        /// <summary>
        /// These lists are built in the constructor. PushButtonBehaviourList is replaced with a new
        /// collection whenever CurrentConfiguration is set.
        /// </summary>
        public IList<PickerItemViewModel> StateAfterPowerFailureList { get; set; }

        public IList<PickerItemViewModel> SwitchOnModeList { get; set; }

        public IList<PickerItemViewModel> TwDetectionModeList { get; set; }

        public IList<PickerItemViewModel> PushButtonBehaviourList { get; set; }

        /// <summary>
        /// Assigned in CreatePropertiesAsync. SetExpertSettingsFlags and the level callbacks act
        /// through these group properties.
        /// </summary>
        public GroupConfigurationProperty<byte> StandbyLevelGroupConfigurationProperty { get; set; }
        
        public BroadcastOrGroup1ModifyProperty<byte> SwitchOnModeBroadcastOrGroup1 { get; private set; }

        public BroadcastOrGroup1ModifyProperty<byte> SwitchOnLevelBroadcastOrGroup1 { get; private set; }
        
        public BroadcastOrGroup1ModifyProperty<bool> DayLightRegulationActiveBroadcastOrGroup1 { get; private set; }
        
        public BroadcastOrGroup1ModifyProperty<byte> StandbyLevelBroadcastOrGroup1 { get; private set; }
        
        public BroadcastOrGroup1ModifyProperty<byte> MaxLightLevelBroadcastOrGroup1 { get; private set; }
        
        public BroadcastOrGroup1ModifyProperty<byte> MinLightLevelBroadcastOrGroup1 { get; private set; }

        public GroupConfigurationProperty<byte> MaxLightLevelGroupConfigurationProperty { get; set; }

        public GroupConfigurationProperty<byte> MinLightLevelGroupConfigurationProperty { get; set; }

        #endregion Properties
        #region Visibility

        /// <summary>
        /// Subclasses override this to report a running test mode. StopPirTestAsync refreshes it
        /// after stopping.
        /// </summary>
        public virtual bool IsTestMode => false;

        /// <summary>
        /// Shown only when a motion sensor exists and IsInpDevAdvancedConfigurationPdSupported is
        /// false.
        /// </summary>
        public bool IsMotionDetectionAutomaticSwitchOnVisible
        {
            get { return HasMotionSensor && !IsInpDevAdvancedConfigurationPdSupported; }
        }

        public bool IsMotionDetectionAdvancedConfigurationVisible
        {
            get { return HasMotionSensor && IsInpDevAdvancedListViewSupported; }
        }

        public bool IsMdInhibitTimeVisible
        {
            get { return IsSupportedByController(ControllerFeaturesType.MdInhibitTime); }
        }

        /// <summary>
        /// Read-only views never show it. Otherwise the parameter's IsCreatingNew decides, and a
        /// view opened without a parameter shows it.
        /// </summary>
        public bool IsLoadBasisConfigurationVisible
        {
            get
            {
                if (!IsReadOnly)
                    return ClassParameter?.IsCreatingNew ?? true;
                return false;
            }
        }

        public bool AdvancedButtonIsVisible
        {
            get
            {
                return IsDaliDeviceConfiguration;
            }
        }

        public virtual bool IsSetManuallyButtonShown
        {
            get { return !IsGroupLightRegulationConfigurationShown; }
        }

        public virtual bool IsSwitchOnLevelPickerVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Expansion flag for the light sensor section, flipped by ExpandDaylightRegulationCommand.
        /// </summary>
        public bool ShowLightSensorParameters
        {
            get { return _showLightSensorParameters; }
            set
            {
                _showLightSensorParameters = value;
                RaisePropertyChanged(() => ShowLightSensorParameters);
            }
        }

        public bool ShowPresenceDetectionParameters
        {
            get
            {
                return _showPresenceDetectionParameters;
            }
            set
            {
                _showPresenceDetectionParameters = value;
                RaisePropertyChanged(() => ShowPresenceDetectionParameters);
            }
        }

        /// <summary>
        /// Requires a dimming configuration and a broadcast-or-group-1 switch-on mode value of
        /// exactly 1.
        /// </summary>
        public bool IsVisibleSetManuallySwitchOnLevel
        {
            get { return IsDaliDeviceConfiguration && SwitchOnModeBroadcastOrGroup1.Value == 1; }
        }

        /// <summary>
        /// Hidden when HclCurve1 is enabled, or when daylight regulation for broadcast or group 1
        /// is on and a motion sensor exists. Shown in every other case.
        /// </summary>
        public bool IsStartWithConfigurationVisibleBroadcastOrGroup1
        {
            get
            {
                if (HclCurve1.Value.Enabled || (DayLightRegulationActiveBroadcastOrGroup1.Value && HasMotionSensor))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Picker binding for the broadcast-or-group-1 switch-on mode. The int is cast to byte, and
        /// writing the current value returns early. Otherwise the new mode is stored and the
        /// visibility of the manual level button is refreshed.
        /// </summary>
        public int SelectedSwitchOnMode
        {
            get { return SwitchOnModeBroadcastOrGroup1.Value; }
            set
            {
                var valToSet = (byte) value;
                if (SwitchOnModeBroadcastOrGroup1.Value == valToSet)
                {
                    return;
                }

                SwitchOnModeBroadcastOrGroup1.Value = valToSet;
                RaisePropertyChanged(() => IsVisibleSetManuallySwitchOnLevel);
            }
        }

        public string SwarmWarningParameter
        {
            get { return "⚠ " + AppResources.SwarmWarningParametersMessage; }
        }

        /// <summary>
        /// This menu entry and the Hcl, Rtc, timer and DALI entries need both the app feature
        /// switch and controller support. The Lr, motion detection, push-button and advanced
        /// entries check only the app feature.
        /// </summary>
        public bool IsMenuSwarmVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfSwarm)
                       && AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Swarm);
            }
        }

        public bool IsSwarmRtcSyncEnabled
        {
            get
            {
                return HasRtc;
            }
        }

        public bool IsMenuHclVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfHcl) &&
                               IsHclSuppportedByController;
            }
        }

        public bool IsMenuRtcVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfRtc)
                       && IsRtcSuppportedByController;
            }
        }

        public bool IsMenuTimerVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfTimer)
                       && IsTimerSuppportedByController;
            }
        }

        public bool IsMenuLightRegulationVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfLR);
            }
        }

        public bool IsMenuMotionDetectionVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfMD);
            }
        }

        public bool IsMenuPushButtonBehaviourVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfPB);
            }
        }

        public bool IsMenuAdvancedSettingsVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfAdvSettings);
            }
        }

        public bool IsMenuDaliConfigurationVisible
        {
            get
            {
                return AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfDaliParameters)
                       && IsDaliParametersSupported;
            }
        }

        /// <summary>
        /// A configuration counts as a dimming one exactly when IsDimmingSupported is true. Many
        /// description texts switch on this flag.
        /// </summary>
        protected bool IsDaliDeviceConfiguration
        {
            get { return IsDimmingSupported; }
        }

        public bool IsDimController
        {
            get { return IsDaliDeviceConfiguration; }
        }

        public bool IsLightRegulationGroupsCanActivateShown
        {
            get
            {
                return !IsGroupingActive;
            }
        }

        /// <summary>
        /// BaseSwarmVM and BaseRtcVm are null when the controller lacked that support at
        /// construction, while BaseMdVm always exists. ConfBaseLrGroupsViewModels is null until
        /// CreatePropertiesAsync runs.
        /// </summary>
        public ConfBaseSwarmViewModel BaseSwarmVM { get; set; }
        public ConfBaseRtcViewModel BaseRtcVm { get; set; }
        public ConfBaseMdViewModel BaseMdVm { get; set; }
        public ObservableCollection<ConfBaseLrGroupsViewModel> ConfBaseLrGroupsViewModels { get; set; }

        /// <summary>
        /// Gets a value indicating whether the controller has RTC
        /// </summary>
        public bool HasRtc => ActiveController?.IsRtcSupported ?? false;

        /// <summary>
        /// Gets a value indicating whether the controller has HCL
        /// </summary>
        public bool HasHcl => ActiveController?.IsHclSupported ?? false;

        /// <summary>
        /// Gets a value indicating whether the controller has Swarm
        /// </summary>
        public bool HasSwarm => ActiveController?.IsSwarmSupported ?? false;

        /// <summary>
        /// Null unless SupportTimers was true in the constructor.
        /// </summary>
        public ObservableCollection<TimerViewModel> TimersVm { get; set; }

        /// <summary>
        /// Gets a value indicating whether the controller supports Timers.
        /// </summary>
        public bool SupportTimers => ActiveController?.IsTimerSupported ?? false;

        /// <summary>
        /// Gets a value indicating whether the controller supports Tunable White.
        /// </summary>
        public bool SupportTunableWhite => ActiveController?.IsTunableWhiteCmdSupported ?? false;

        /// <summary>
        /// Fixed to true for every controller.
        /// </summary>
        public bool HasPushButton => true;

        /// <summary>
        /// Null unless IsDaliParametersSupported was true in the constructor; in that case it holds
        /// 256 entries.
        /// </summary>
        public IList<PickerItemViewModel> DaliValueList { get; set; }
        #endregion

        #region CurrentConfiguration
        /// <summary>
        /// Setting a new configuration rebuilds the push-button list for the current controller,
        /// then refreshes every bound property on the main thread. That refresh is not awaited.
        /// </summary>
        protected virtual Configuration CurrentConfiguration
        {
            get { return _currentConfiguration; }
            set
            {
                _currentConfiguration = value;
                LoadPushButtonBehaviourList();
                RaiseAllPropertiesChanged();

            }
        }

        /// <summary>
        /// Setting it also refreshes all bound properties. SaveAsync's first-save branch relies on
        /// this setter for its refresh, while the update branch raises the refresh explicitly.
        /// </summary>
        protected Configuration PreviousConfiguration
        {
            get { return _previousConfiguration; }
            set
            {
                _previousConfiguration = value;
                RaiseAllPropertiesChanged();
            }
        }
        #endregion

        /// <summary>
        /// Must run after CreatePropertiesAsync, because it reads the three group configuration
        /// properties. Once it has run, the level callbacks may copy group 1 values to the other
        /// groups.
        /// </summary>
        public void SetExpertSettingsFlags()
        {
            StandbyLevelGroupConfigurationProperty.SetExpertSettingsFlag();
            MinLightLevelGroupConfigurationProperty.SetExpertSettingsFlag();
            MaxLightLevelGroupConfigurationProperty.SetExpertSettingsFlag();
            _expertSettingsFlagSet = true;
        }

        /// <summary>
        /// Static initializers run once per type. These texts therefore use the resource string
        /// that is current when the class is first used, with English parameter names inserted.
        /// </summary>
        public static string StandbyLevelExpertSettingsSwitchDescription =
            string.Format(AppResources.ExpertSettingsSwitchDescription, "Standby Level");

        public static string MinLightLevelExpertSettingsSwitchDescription =
            string.Format(AppResources.ExpertSettingsSwitchDescription, "Min Light Level");

        public static string MaxLightLevelExpertSettingsSwitchDescription =
            string.Format(AppResources.ExpertSettingsSwitchDescription, "Max Light Level");

        /// <summary>
        /// Cached Command&lt;string&gt;. Its parameter names the setting to edit.
        /// </summary>
        public ICommand LaunchExpertSettingsCommand
        {
            get
            {
                return _launchExpertSettingsCommand ?? (_launchExpertSettingsCommand =
                           new Command<string>((settingParamName) =>
                           {
                               LaunchExpertSettings(settingParamName);
                           }));
            }
        }

        /// <summary>
        /// Maps the command parameter to its parameter set and opens the expert settings screen.
        /// Any other name opens the screen with the default object built first, because none of the
        /// three builders returns null.
        /// </summary>
        private void LaunchExpertSettings(string settingParamName)
        {
            // initialize with dummy parameters to reduce code complexity.
            ExpertSettingsParameters expertSettingsParameter = new ExpertSettingsParameters(false);

            switch (settingParamName)
            {
                case "StandbyLevel":
                    expertSettingsParameter = ExpertSettingsParametersStandByLevel();
                    break;

                case "MinLightLevel":
                    expertSettingsParameter = ExpertSettingsParametersMinLightLevel();
                    break;

                case "MaxLightLevel":
                    expertSettingsParameter = ExpertSettingsParametersMaxLightLevel();
                    break;
            }

            if (expertSettingsParameter != null)
            {
                ShowViewModel<ExpertSettingsViewModel>(expertSettingsParameter);
            }
        }

        /// <summary>
        /// Standby levels range from 0 to 100, and group 1 is always marked as master. Each of
        /// groups 2 to 4 whose daylight regulation group flag is set is marked as in the Lr group
        /// and points to StandbyLevelGroup1 as its master value. The master or slave description
        /// also requires IsLrGroupSupportedByController.
        /// </summary>
        private ExpertSettingsParameters ExpertSettingsParametersStandByLevel()
        {
            return new ExpertSettingsParameters(false) {
                UiTitle = AppResources.StandbyLevelParam,
                ParameterGroupName = AppResources.ExpertSettingsTitle,
                MinValueSetting = 0,
                MaxValueSetting = 100,
                ParameterList = new List<ExpertSettingsParameters.ParameterData>
                {
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterNote =  DayLightRegulationGroup1Active.Value ? AppResources.LrGroup :  "",
                        ParameterDescription = DayLightRegulationGroup1Active.Value && IsLrGroupSupportedByController ? AppResources.LrGroupMasterDescription : AppResources.StandbyLevelDescription,
                        ParameterValue=StandbyLevelGroup1,
                        ParameterIsInLrGroup=DayLightRegulationGroup1Active.Value,
                        ParameterIsLrGroupMaster = true
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterNote =  DayLightRegulationGroup2Active.Value ? AppResources.LrGroup :  "",
                        ParameterDescription = DayLightRegulationGroup2Active.Value && IsLrGroupSupportedByController ? AppResources.LrGroupSlaveDescription : AppResources.StandbyLevelDescription,
                        ParameterValue=StandbyLevelGroup2,
                        ParameterIsInLrGroup=DayLightRegulationGroup2Active.Value,
                        ParameterIsLrGroupMaster = false,
                        ParameterLrGroupMasterValue= DayLightRegulationGroup2Active.Value ? StandbyLevelGroup1 : null
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterNote =  DayLightRegulationGroup3Active.Value ? AppResources.LrGroup :  "",
                        ParameterDescription = DayLightRegulationGroup3Active.Value && IsLrGroupSupportedByController ? AppResources.LrGroupSlaveDescription : AppResources.StandbyLevelDescription,
                        ParameterValue=StandbyLevelGroup3,
                        ParameterIsInLrGroup=DayLightRegulationGroup3Active.Value,
                        ParameterIsLrGroupMaster = false,
                        ParameterLrGroupMasterValue= DayLightRegulationGroup3Active.Value ? StandbyLevelGroup1 : null
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterNote =  DayLightRegulationGroup4Active.Value ? AppResources.LrGroup :  "",
                        ParameterDescription = DayLightRegulationGroup4Active.Value && IsLrGroupSupportedByController ? AppResources.LrGroupSlaveDescription : AppResources.StandbyLevelDescription,
                        ParameterValue=StandbyLevelGroup4,
                        ParameterIsInLrGroup=DayLightRegulationGroup4Active.Value,
                        ParameterIsLrGroupMaster = false,
                        ParameterLrGroupMasterValue = DayLightRegulationGroup4Active.Value ? StandbyLevelGroup1 : null
                    }
                }
            };
        }

        /// <summary>
        /// The minimum editor ranges from 1 up to group 1's current maximum, read once when the
        /// screen opens. For example, a group 1 maximum of 80 caps every group's minimum at 80.
        /// </summary>
        private ExpertSettingsParameters ExpertSettingsParametersMinLightLevel()
        {
            return new ExpertSettingsParameters(false)
            {
                UiTitle = AppResources.MinLightLevel,
                ParameterGroupName = AppResources.ExpertSettingsTitle,
                MinValueSetting = 1,
                MaxValueSetting = MaxLightLevelGroup1.Value,
                ParameterList = new List<ExpertSettingsParameters.ParameterData>
                {
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MinLightLevelDescription,
                        ParameterValue=MinLightLevelGroup1
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MinLightLevelDescription,
                        ParameterValue=MinLightLevelGroup2
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MinLightLevelDescription,
                        ParameterValue=MinLightLevelGroup3
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MinLightLevelDescription,
                        ParameterValue=MinLightLevelGroup4
                    }
                }
            };
        }

        /// <summary>
        /// Mirror of the minimum builder: the range starts at group 1's current minimum and ends at
        /// 100.
        /// </summary>
        private ExpertSettingsParameters ExpertSettingsParametersMaxLightLevel()
        {
            return new ExpertSettingsParameters(false)
            {
                UiTitle = AppResources.MaxLightLevel,
                ParameterGroupName = AppResources.ExpertSettingsTitle,
                MinValueSetting = MinLightLevelGroup1.Value,
                MaxValueSetting = 100,
                ParameterList = new List<ExpertSettingsParameters.ParameterData>
                {
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MaxLightLevelDescription,
                        ParameterValue=MaxLightLevelGroup1
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MaxLightLevelDescription,
                        ParameterValue=MaxLightLevelGroup2
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MaxLightLevelDescription,
                        ParameterValue=MaxLightLevelGroup3
                    },
                    new ExpertSettingsParameters.ParameterData
                    {
                        ParameterDescription=AppResources.MaxLightLevelDescription,
                        ParameterValue=MaxLightLevelGroup4
                    }
                }
            };
        }

        /// <summary>
        /// Cached command that runs StopPirTestAsync.
        /// </summary>
        public ICommand StopTestModeCommand
        {
            get
            {
                return _stopTestModeCommand ??
                    (_stopTestModeCommand = new Command(StopPirTestAsync));
            }
        }

        /// <summary>
        /// After stopping, IsTestMode and SwitchOffDelayValue are refreshed. Any exception,
        /// including one raised when ActiveController is null, is tracked as a warning and shown in
        /// a dialog.
        /// </summary>
        private async void StopPirTestAsync()
        {
            try
            {
                await ActiveController.StopPirTestAsync();

                await RaisePropertyChanged(() => IsTestMode);
                await RaisePropertyChanged(() => SwitchOffDelayValue);
            }
            catch (Exception ex)
            {
                ex.TrackWarning(GetType().Name, "StopPirTestAsync");
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// The parameter is the group number as text. SetManuallyCommandParameterBroadcast supplies
        /// "255" for the broadcast button.
        /// </summary>
        public ICommand SetManuallyCommand
        {
            get
            {
                return _setManuallyCommand ?? (_setManuallyCommand =
                           new Command<string>(SetManuallySwitchOnLevel));
            }
        }

        public string SetManuallyCommandParameterBroadcast
        {
            get
            {
                return 255.ToString();
            }
        }

        /// <summary>
        /// Parses the group number and opens the switch-on level editor for that group, starting
        /// from the group's current switch-on level. Text that is not a byte, such as "-1" or
        /// "256", throws ArgumentException. The parsed number is cast to GroupIdType unchanged.
        /// </summary>
        private void SetManuallySwitchOnLevel(string groupNumStr)
        {
            if (!byte.TryParse(groupNumStr, out var groupNum))
            {
                throw new ArgumentException();
            }

            var detailsVm = new LightLevelViewModel.Parameter(false)
            {
                TargetGroupId = (GroupIdType)groupNum,
                StartDimmingLevel = GetStartDimmingLevel((GroupIdType) groupNum)
            };
            ShowViewModel<SwitchOnLevelViewModel>(detailsVm);
        }

        /// <summary>
        /// Group 1 and GroupIdAll both start from the broadcast-or-group-1 wrapper, and groups 2 to
        /// 4 start from their own wrappers. Any other id starts at 0.
        /// </summary>
        private byte GetStartDimmingLevel(GroupIdType groupNum)
        {
            switch (groupNum)
            {
                case GroupIdType.GroupId1:
                case GroupIdType.GroupIdAll:
                    return SwitchOnLevelBroadcastOrGroup1.Value;
                case GroupIdType.GroupId2:
                    return SwitchOnLevelGroup2.Value;
                case GroupIdType.GroupId3:
                    return SwitchOnLevelGroup3.Value;
                case GroupIdType.GroupId4:
                    return SwitchOnLevelGroup4.Value;
            }

            return 0;
        }

        /// <summary>
        /// Cached save command. The execute body repeats the CanExecute test, so a call that
        /// arrives while busy or unable to save returns at once. IsBusy is reset in finally, so a
        /// throwing save cannot leave the command disabled.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ??
                         (_saveCommand = new Command(
                              async () =>
                              {
                                  if (IsBusy || !CanSave)
                                      return;
                                  try
                                  {
                                      IsBusy = true;
                                      await SaveAsync();
                                  }
                                  finally
                                  {
                                      IsBusy = false;
                                  }
                              },
                              () => CanSave && !IsBusy));

        /// <summary>
        /// On the first save, CurrentConfiguration is cloned into PreviousConfiguration and
        /// inserted. Later saves copy the current values onto that same object with Apply and
        /// update it. A modal caller with OnClose gets its callback, and the view is cancelled
        /// before the success message. Any failure is tracked and shown with a generic error text,
        /// and nothing is rethrown.
        /// </summary>
        protected virtual async Task SaveAsync()
        {
            try
            {
                if (PreviousConfiguration == null)
                {
                    PreviousConfiguration = CurrentConfiguration.Clone();
                    await ConfigurationDataStore.InsertAsync(PreviousConfiguration);
                }
                else
                {
                    PreviousConfiguration.Apply(CurrentConfiguration);
                    await ConfigurationDataStore.UpdateAsync(PreviousConfiguration);
                    await RaiseAllPropertiesChanged();
                }

                // Both conditions are needed: a view that is not modal stays open after saving,
                // even when OnClose is set.
                if (ClassParameter?.OnClose != null && ClassParameter.IsModal)
                {
                    ClassParameter.OnClose.Invoke();
                    await Cancel();
                }

                await UserDialogs.ShowSuccessDialogAsync(AppResources.SaveConfigurationSuccess);
            }
            catch (Exception ex)
            {
                ex.TrackWarning(GetType().Name, "SaveAsync");
                await UserDialogs.ShowErrorDialogAsync(AppResources.SaveConfigurationError);
            }
        }

        /// <summary>
        /// Marshals the save command's CanExecute re-query and the full refresh to the main thread.
        /// It returns a completed task immediately, so awaiting it does not wait for the
        /// notifications.
        /// </summary>
        public override Task RaiseAllPropertiesChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _saveCommand?.ChangeCanExecute();
                base.RaiseAllPropertiesChanged();
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// True when Name, Description or any group flag reports a change. Every wrapper it reaches
        /// must already exist.
        /// </summary>
        public virtual bool IsConfigurationModified =>
            Name.IsModified
            || Description.IsModified
            || IsLightSensorGroupModified
            || IsMotionDetectionGroupModified
            || IsAdvancedSettingsGroupModified
            || IsPushButtonBehavioursGroupModified
            || IsDaliParametersGroupModified
            || IsGroupingGroupModified
            || IsHclCurveSettingsGroupModified
            || IsScenesGroupModified
            || IsSwarmSettingsGroupModified;

        /// <summary>
        /// While motion detection is off, only the on/off switch itself counts. For example, with
        /// motion detection off and only SwitchOffDelayValue modified, the result is false unless
        /// MotionDetectionActive itself changed.
        /// </summary>
        public bool IsMotionDetectionGroupModified
        {
            get
            {
                if (!MotionDetectionActive.Value)
                    return MotionDetectionActive.IsModified;

                return IsGroupModified();
            }
        }

        /// <summary>
        /// These getters resolve through [CallerMemberName], so they depend on wrappers filed under
        /// exactly these property names.
        /// </summary>
        public bool IsAdvancedSettingsGroupModified => IsGroupModified();

        public bool IsPushButtonBehavioursGroupModified => IsGroupModified();

        public bool IsDaliParametersGroupModified =>
            DaliParamSystemFailureLevel.IsModified
            || DaliParamPowerOnLevel.IsModified;

        public bool IsGroupingGroupModified =>
            GroupingEnabled.IsModified
            || Group1Name.IsModified
            || Group2Name.IsModified
            || Group3Name.IsModified
            || Group4Name.IsModified;

        public bool IsHclCurveSettingsGroupModified =>
            HclCurve1.IsModified;

        public bool IsScenesGroupModified =>
            Scenes.IsModified;

        public bool IsSwarmSettingsGroupModified =>
            SwarmEnabled.IsModified
            || SwarmArea.IsModified
            || SwarmRoom.IsModified
            || SwarmZone.IsModified
            || SwarmTriggerZones.IsModified
            || SwarmMdCmd.IsModified
            || SwarmCentralOnCmd.IsModified
            || SwarmCentralOffCmd.IsModified
            || SwarmRepeatMessage.IsModified
            || SwarmRtcSync.IsModified;

        /// <summary>
        /// The switch-on modes and levels of groups 1 to 4 always count. With daylight regulation
        /// on, the regulation settings count too, and auto switch-on counts only while auto
        /// switch-off is on. With regulation off, the broadcast SwitchOnMode and SwitchOnLevel
        /// count instead. For example, regulation off with only Tolerance modified gives false.
        /// </summary>
        public bool IsLightSensorGroupModified
        {
            get
            {
                var isModified = DayLightRegulationActive.IsModified
                                 || SwitchOnModeGroup1.IsModified
                                 || SwitchOnModeGroup2.IsModified
                                 || SwitchOnModeGroup3.IsModified
                                 || SwitchOnModeGroup4.IsModified
                                 || SwitchOnLevelGroup1.IsModified
                                 || SwitchOnLevelGroup2.IsModified
                                 || SwitchOnLevelGroup3.IsModified
                                 || SwitchOnLevelGroup4.IsModified;

                if (DayLightRegulationActive.Value)
                {
                    return isModified
                           || DayLightRegulationValue.IsModified
                           || LightRegulationAutoSwitchOff.IsModified
                           || (LightRegulationAutoSwitchOff.Value && LightRegulationAutoSwitchOn.IsModified)
                           || Tolerance.IsModified
                           || DayLightRegulationGroup1Active.IsModified
                           || DayLightRegulationGroup2Active.IsModified
                           || DayLightRegulationGroup3Active.IsModified
                           || DayLightRegulationGroup4Active.IsModified
                           || DayLightRegulationOffsetGroup2.IsModified
                           || DayLightRegulationOffsetGroup3.IsModified
                           || DayLightRegulationOffsetGroup4.IsModified;
                }

                return isModified
                       || SwitchOnMode.IsModified
                       || SwitchOnLevel.IsModified;
            }
        }

        /// <summary>
        /// Group 1 is checked through the broadcast-or-group-1 wrapper instead of
        /// StandbyLevelGroup1 directly. The max and min level flags below follow the same pattern.
        /// </summary>
        public bool IsStandbyLevelGroupModified =>
            StandbyLevelBroadcastOrGroup1.IsModified
            || StandbyLevelGroup2.IsModified
            || StandbyLevelGroup3.IsModified
            || StandbyLevelGroup4.IsModified;

        public bool IsMaxLightLevelGroupModified
        {
            get
            {
                return MaxLightLevelBroadcastOrGroup1.IsModified
                       || MaxLightLevelGroup2.IsModified
                       || MaxLightLevelGroup3.IsModified
                       || MaxLightLevelGroup4.IsModified;
            }
        }

        public bool IsMinLightLevelGroupModified
        {
            get
            {
                return MinLightLevelBroadcastOrGroup1.IsModified
                       || MinLightLevelGroup2.IsModified
                       || MinLightLevelGroup3.IsModified
                       || MinLightLevelGroup4.IsModified;
            }
        }

        /// <summary>
        /// True on every platform except iOS.
        /// </summary>
        public bool HasShadow => Device.RuntimePlatform != Device.iOS;

        public bool IsOffline => IsCurrentControllerOffline;

        public virtual bool IsAutoCalibrateShown => false;

        public Parameter ClassParameter => (Parameter) base.ClassParameter;

        public virtual bool IsTestModeSupported => false;

        public bool IsSwitchOnLimitModified => DayLightRegulationValue.IsModified;

        public bool IsSwitchOffLimitModified => Tolerance.IsModified;

        /// <summary>
        /// Range for the switch-off limit editor. For example, a switch-on limit of 80 allows 85 to
        /// 330.
        /// </summary>
        public int SwitchOffLimitMinValue => DayLightRegulationValue.Value + ToleranceMinValue;

        public int SwitchOffLimitMaxValue => DayLightRegulationValue.Value + ToleranceMaxValue;

        /// <summary>
        /// Writes DayLightRegulationValue directly. The int is cast to ushort, and writing the
        /// current value is skipped.
        /// </summary>
        public int SwitchOnLimit
        {
            get { return DayLightRegulationValue.Value; }
            set
            {
                if (DayLightRegulationValue.Value == value)
                {
                    return;
                }

                DayLightRegulationValue.Value = (ushort)value;
            }
        }

        /// <summary>
        /// Derived as the switch-on limit plus Tolerance clamped to 5..250. For example, 80 with
        /// tolerance 3 gives 85, and with tolerance 100 gives 180. The getter also stores the
        /// result in _switchOffLimit, which the setter compares against.
        /// </summary>
        public int SwitchOffLimit
        {
            get
            {
                var switchOnLimit = DayLightRegulationValue.Value;
                var tolerance = Tolerance.Value;

                _switchOffLimit = tolerance < ToleranceMinValue
                    ? switchOnLimit + ToleranceMinValue
                    : tolerance > ToleranceMaxValue
                        ? switchOnLimit + ToleranceMaxValue
                        : switchOnLimit + tolerance;

                return _switchOffLimit;
            }
            // Writing the current value does nothing. A new limit is turned back into Tolerance by
            // UpdateTolerance, then the limit's modified flag is refreshed.
            set
            {
                if (value == _switchOffLimit)
                {
                    return;
                }

                _switchOffLimit = value;
                UpdateTolerance();
                RaisePropertyChanged(() => IsSwitchOffLimitModified);
            }
        }

        /// <summary>
        /// Saving needs an online controller and a pending change reported by the subclass.
        /// </summary>
        public virtual bool CanSave => !IsCurrentControllerOffline && IsSaveNeeded;

        public bool IsInfiniteAllowedInStandByTime => IsDimController;

        public bool IsInfiniteAllowedInDelayTime { get; set; }

        public bool IsReadOnly { get; protected set; }

        public bool IsLuxEyeS => CurrentConfiguration?.Type == ControllerTypes.LuxEyeSwitch;

        public bool IsGroupingActive => ActiveController?.IsGroupingEnabled ?? false;

        /// <summary>
        /// False when HclCurve1 is enabled and daylight regulation for broadcast or group 1 is off.
        /// Otherwise grouping must be both supported and enabled on the active controller.
        /// </summary>
        public bool IsGroupLightRegulationConfigurationShown
        {
            get
            {
                if (HclCurve1.Value.Enabled && !DayLightRegulationActiveBroadcastOrGroup1.Value)
                {
                    return false;
                }

                return IsGroupingSupported && IsGroupingActive;
            }
        }

        public virtual bool IsLoadConfigurationButtonShown => false;

        #region Commands

        /// <summary>
        /// Lazily filled backing fields for the cached commands. Commands whose getters have no
        /// backing field are created new on every read.
        /// </summary>
        private ICommand _launchExpertSettingsCommand;
        private ICommand _stopTestModeCommand;
        private ICommand _setManuallyCommand;
        private Command _saveCommand;
        private ICommand _selectBasisConfigurationCommand;
        private ICommand _expandDaylightRegulationCommand;
        private ICommand _expandMotionDetectionCommand;
        private ICommand _expandAdvancedSettingsCommand;
        private ICommand _goToControllersListCommand;
        private ICommand _changeCanBeEditableCommand;
        private ICommand _editNameCommand;
        private ICommand _editDescriptionCommand;
        public ICommand SetPbcFunctionCommand { get; private set; }
        public ICommand SetIpbFunctionCommand { get; private set; }
        /// <summary>
        /// Created new on every read. It opens the input device list filtered to motion detector
        /// channels.
        /// </summary>
        public ICommand ConfigureMotionDetectorsCommand => new Command(ConfigureMotionDetectors);


        private void ConfigureMotionDetectors(object obj)
        {

            var parameter = new InputDeviceListViewModel.Parameters(false)
            {
                IsNewFilter = true,
                FilterByChannelType = InputChannelType.MotionDetector,
                IdDeviceSelected = -1
            };

            ShowViewModel<InputDeviceListViewModel>(parameter);

        }

        /// <summary>
        /// Opens the input device list filtered to MultiPushButton devices, with the same
        /// new-filter setup as ConfigureMotionDetectors.
        /// </summary>
        private void SetPbcFunction()
        {

            var parameter = new InputDeviceListViewModel.Parameters(false)
            {
                IsNewFilter = true,
                FilterByDeviceType = InputDeviceType.MultiPushButton,
                IdDeviceSelected = -1
            };

            ShowViewModel<InputDeviceListViewModel>(parameter);

        }

        /// <summary>
        /// Same as SetPbcFunction, but filtered to MultiIntegrated devices.
        /// </summary>
        private void SetIpbFunction()
        {

            var parameter = new InputDeviceListViewModel.Parameters(false)
            {
                IsNewFilter = true,
                FilterByDeviceType = InputDeviceType.MultiIntegrated,
                IdDeviceSelected = -1
            };

            ShowViewModel<InputDeviceListViewModel>(parameter);

        }

        public ICommand SelectBasisConfigurationCommand
        {
            get { return _selectBasisConfigurationCommand ?? (_selectBasisConfigurationCommand = new Command(SelectBasisConfiguration)); }
        }

        /// <summary>
        /// The three expand commands are cached and each one flips the visibility flag of its
        /// section.
        /// </summary>
        public ICommand ExpandDaylightRegulationCommand
        {
            get
            {
                return _expandDaylightRegulationCommand ?? (_expandDaylightRegulationCommand =
                           new Command(ExpandDaylightRegulation));
            }
        }

        private void ExpandDaylightRegulation()
        {
            ShowLightSensorParameters = !ShowLightSensorParameters;
        }

        public ICommand ExpandMotionDetectionCommand
        {
            get
            {
                return _expandMotionDetectionCommand ?? (_expandMotionDetectionCommand =
                           new Command(ExpandMotionDetection));
            }
        }

        private void ExpandMotionDetection()
        {
            ShowPresenceDetectionParameters = !ShowPresenceDetectionParameters;
        }

        public ICommand ExpandAdvancedSettingsCommand
        {
            get
            {
                return _expandAdvancedSettingsCommand ?? (_expandAdvancedSettingsCommand =
                           new Command(ExpandAdvancedSettings));
            }
        }

        public bool ShowAdvancedParameters
        {
            get { return _showAdvancedParameters; }
            set
            {
                _showAdvancedParameters = value;
                RaisePropertyChanged(() => ShowAdvancedParameters);
            }
        }

        private void ExpandAdvancedSettings()
        {
            ShowAdvancedParameters = !ShowAdvancedParameters;
        }

        public ICommand GoToControllersListCommand
        {
            get
            {
                return _goToControllersListCommand ?? (_goToControllersListCommand =
                           new Command(GoToControllersList));
            }
        }

        /// <summary>
        /// Opens the available controllers list through ShowAsCleanViewModel.
        /// </summary>
        private void GoToControllersList()
        {
            ShowAsCleanViewModel<AvailableControllersListViewModel>();
        }

        public ICommand ChangeCanBeEditableCommand
        {
            get
            {
                return _changeCanBeEditableCommand ?? (_changeCanBeEditableCommand =
                           new Command(ChangeCanBeEditable));
            }
        }

        private void ChangeCanBeEditable()
        {
        }

        /// <summary>
        /// Cached command that is enabled only when CanEditNameOrDescription allows it.
        /// </summary>
        public ICommand EditNameCommand
        {
            get
            {
                return _editNameCommand ?? (_editNameCommand = new Command(async () => await OnEditNameAsync(), CanEditNameOrDescription));
            }
        }

        /// <summary>
        /// Prompts with the current name filled in. An accepted non-empty entry is cut to 16
        /// characters (a 20-character entry keeps its first 16), stored in Name, and the method
        /// returns true. Cancel or an empty entry leaves Name unchanged and returns false.
        /// </summary>
        protected virtual async Task<bool> OnEditNameAsync()
        {
            var prompt = new PromptConfig
            {
                Text = CurrentConfiguration.Name,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder
            };

            var ret = await UserDialogs.PromptAsync(prompt);
            if (ret.Ok && !string.IsNullOrEmpty(ret.Text))
            {
                var tmpName = ret.Text;
                if (tmpName.Length > 16)
                    tmpName = ret.Text.Substring(0, 16);
                Name.Value = tmpName;
                await RaisePropertyChanged(() => CurrentConfigurationName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Editing is blocked for read-only parameters, when no configuration exists, and for
        /// preset configurations, which are identified by name.
        /// </summary>
        private bool CanEditNameOrDescription()
        {
            return !(ClassParameter?.IsReadOnly ?? false) &&
                   CurrentConfiguration != null &&
                   !IsPresetConfiguration(CurrentConfiguration.Name);
        }

        public ICommand EditDescriptionCommand
        {
            get
            {
                return _editDescriptionCommand ?? (_editDescriptionCommand = new Command(async () => await OnEditDescriptionAsync(), CanEditNameOrDescription));
            }
        }

        /// <summary>
        /// Same prompt flow as OnEditNameAsync, applied to the description, cut to 128 characters
        /// and with no result value.
        /// </summary>
        private async Task OnEditDescriptionAsync()
        {
            var prompt = new PromptConfig
            {
                Text = CurrentConfiguration.Description,
                Title = AppResources.Description,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddDescriptionMessage,
                Placeholder = AppResources.DescriptionPlaceHolder
            };
            var ret = await UserDialogs.PromptAsync(prompt);
            if (ret.Ok && !string.IsNullOrEmpty(ret.Text))
            {
                var tmpDescription = ret.Text;
                if (tmpDescription.Length > 128)
                    tmpDescription = ret.Text.Substring(0, 128);
                Description.Value = tmpDescription;

                await RaisePropertyChanged(() => CurrentConfigurationDescription);
            }
        }

        /// <summary>
        /// Cached async commands. The Hcl command opens HclConfigurationViewModel without a
        /// parameter.
        /// </summary>
        public ICommand OpenHclConfigurationPageCommand => _openHclConfigurationPageCommand ??
                                                           (_openHclConfigurationPageCommand = new MvxAsyncCommand(OpenHclConfigurationScreen));

        public ICommand OpenSwarmTriggerZoneConfiguratorCommand => _openSwarmTriggerZoneConfigurationPageCommand ??
                 (_openSwarmTriggerZoneConfigurationPageCommand = new MvxAsyncCommand(OpenSwarmTriggerZoneConfigurator));

        private ICommand _openHclConfigurationPageCommand;
        private ICommand _openSwarmTriggerZoneConfigurationPageCommand;

        private async Task OpenHclConfigurationScreen()
        {
            await ShowViewModel<HclConfigurationViewModel>();
        }

        /// <summary>
        /// Passes the current SwarmZone and SwarmTriggerZones values to the configurator and
        /// receives its result through OnCloseSwarmTriggerZonesConfigurator.
        /// </summary>
        private async Task OpenSwarmTriggerZoneConfigurator()
        {
            var parameter = new SwarmTriggerZoneViewModel.Parameter
                                (false)
            {
                ZoneId = SwarmZone.Value,
                TriggerZones = SwarmTriggerZones.Value,
                OnClose = OnCloseSwarmTriggerZonesConfigurator
            };

            await ShowViewModel<SwarmTriggerZoneViewModel>(parameter);
        }

        /// <summary>
        /// Toggles the curve by assigning a modified clone, so HclCurve1 gets a new value through
        /// its setter instead of having its current object changed in place. The
        /// daylight-regulation-dependent properties are then refreshed. Exceptions are only logged.
        /// </summary>
        public void OnHclCurve1StatusSwitchToggled(bool isEnabled)
        {
            try
            {
                var curve = HclCurve1.Value.Clone();
                curve.Enabled = isEnabled;
                HclCurve1.Value = curve;
                RaiseDaylightRegulationPropertiesChanged();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OnHclCurve1StatusSwitchToggled), ex);
            }
        }

        /// <summary>
        /// Writes back only a changed value, so closing without changes leaves SwarmTriggerZones
        /// untouched.
        /// </summary>
        private void OnCloseSwarmTriggerZonesConfigurator(uint value)
        {
            if (value != SwarmTriggerZones.Value)
            {
                SwarmTriggerZones.Value = value;
            }
        }

        #endregion Commands

        /// <summary>
        /// Navigation parameter. OnClose runs during Cleanup and after a modal save, IsReadOnly
        /// blocks name and description edits, and IsCreatingNew controls the basis configuration
        /// button.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Configuration Configuration { get; set; }

            public Action OnClose { get; set; }

            public string Title { get; set; }

            public bool IsReadOnly { get; set; }

            public bool IsCreatingNew { get; set; }
        }
    }
}
