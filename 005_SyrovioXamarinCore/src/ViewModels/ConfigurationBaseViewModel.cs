/*
 * Backs a screen that edits a lighting controller configuration. It wraps fields of a
 * Configuration in change-tracking properties, groups them into light-sensor, motion-detection and
 * advanced sections, and writes the result to a configuration store. Start builds the properties
 * through the subclass's CreateModifyProperty and then subscribes to every property registered
 * with ConfigureModifyProperty. When a property's IsModified flag flips, ModifyPropertyChanged
 * re-raises its group flag, the overall modified flag and the save state. Many getters read the
 * modify properties, which stay null until Start has created them. Saving inserts a clone the
 * first time and updates that stored copy afterwards, then may close a modal screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.Pcb.MessageIds;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;
using Syrovio.Xamarin.Core.ViewModels.Filters;
using PCLStorage;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public abstract class ConfigurationBaseViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Navigation argument for these screens, read back through ClassParameter. OnClose is
        /// invoked after a modal save and again in Cleanup. IsReadOnly disables editing the name
        /// and description. IsCreatingNew decides whether the load-basis button is shown.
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

        /// <summary>
        /// Tolerance is held between ToleranceMinValue and ToleranceMaxValue by SwitchOffLimit and
        /// UpdateTolerance, and the switch-off limit range is the regulation value plus each bound.
        /// </summary>
        private const int ToleranceMinValue = 5;

        private const int ToleranceMaxValue = 250;

        protected readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Maps each registered property to the name of its group flag property, or an empty string
        /// when it has none. IsGroupModified, ModifyPropertyChanged,
        /// EnsureAllPropertiesAreSubscribed and Cleanup all work from this map.
        /// </summary>
        private readonly IDictionary<IModifyProperty, string> _modifyPropertyDictionary = new Dictionary<IModifyProperty, string>();
        /// <summary>
        /// Two picker sources for push-button behaviour; ReloadPushButtonBehaviourList exposes one
        /// of them as PushButtonBehaviourList, depending on the controller type.
        /// </summary>
        private readonly IList<PickerItemViewModel> _daliPushButtonBehaviourList;
        private readonly IList<PickerItemViewModel> _switchPushButtonBehaviourList;
        protected readonly IUserDialogs _userDialogs;
        /// <summary>
        /// The configuration as it sits in the store. Null means nothing has been saved yet, so
        /// SaveAsync inserts instead of updating.
        /// </summary>
        private Configuration _previousConfiguration;
        private SaveConfigurationViewModel.Parameter _saveConfigurationViewModelParameters;
        private bool _showAdvancedParameters;
        /// <summary>
        /// Last switch-off limit computed by the getter or written by the setter; the setter
        /// compares against it to skip repeated values.
        /// </summary>
        private int _switchOffLimit;
        private Configuration _currentConfiguration;
        private bool _showLightSensorParameters;
        private bool _showPresenceDetectionParameters;
        private System.Windows.Input.ICommand _stopTestModeCommand;
        private System.Windows.Input.ICommand _setManuallyCommand;
        private Command _saveCommand;
        private System.Windows.Input.ICommand _selectBasisConfigurationCommand;
        private System.Windows.Input.ICommand _expandDaylightRegulationCommand;
        private System.Windows.Input.ICommand _expandMotionDetectionCommand;
        private System.Windows.Input.ICommand _expandAdvancedSettingsCommand;
        private System.Windows.Input.ICommand _goToControllersListCommand;
        private System.Windows.Input.ICommand _changeCanBeEditableCommand;
        private System.Windows.Input.ICommand _editNameCommand;
        private System.Windows.Input.ICommand _editDescriptionCommand;

        /// <summary>
        /// Supplied by subclasses; CanSave and SaveCommand combine it with the controller's online
        /// state.
        /// </summary>
        public abstract bool IsSaveNeeded { get; }

        public abstract bool AreMinMaxTwShown { get; }
        public abstract bool IsDayLightRegulationValueShown { get; }
        public abstract bool HasMotionSensor { get; }
        public abstract bool HasLightSensor { get; }
        /// <summary>
        /// Implemented by subclasses to create the tracked wrapper for one Configuration member.
        /// groupProperty names the group flag the property belongs to, and onUpdate is the callback
        /// CreatePropertiesAsync hands over. Grouping and change subscription only cover properties
        /// that reach ConfigureModifyProperty.
        /// </summary>
        protected abstract ConfigurationModifyProperty<T> CreateModifyProperty<T>(
            Expression<Func<Configuration, T>> propertyExpression,
            Expression<Func<bool>> groupProperty = null,
            Action<T> onUpdate = null);

        public abstract void SelectBasisConfiguration();

        protected ConfigurationBaseViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
        {
            _userDialogs = userDialogs;
            _configurationDataStore = configurationDataStore;

            Title = AppResources.CurrentConfiguration;

            // Each picker item pairs an enum value with its display text from CreateVM. The lists
            // are built once here and are not rebuilt when the configuration changes, except for
            // the push-button list.
            StateAfterPowerFailureList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVM(StatesAfterFailure.On),
                CreateVM(StatesAfterFailure.Off),
                CreateVM(StatesAfterFailure.LastState),
                CreateVM(StatesAfterFailure.StandBy)
            };

            SwitchOnModeList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVM(SwitchOnModeState.LastState),
                CreateVM(SwitchOnModeState.Level),
            };

            TwDetectionModeList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVM(TwDetectionModes.Present),
                CreateVM(TwDetectionModes.NotPresent),
                CreateVM(TwDetectionModes.Automatic)
            };

            _switchPushButtonBehaviourList = new ObservableCollection<PickerItemViewModel>
            {
                CreateVM(PushButtonBehaviours.On),
                CreateVM(PushButtonBehaviours.OnOff)
            };

            // The copy constructor copies the two switch items, reusing the same instances, and
            // the initializer then appends two more. The DALI list therefore holds On, OnOff,
            // OnOffDimming and OnOffDimmingStore, while the switch list keeps only On and OnOff.
            _daliPushButtonBehaviourList = new ObservableCollection<PickerItemViewModel>(_switchPushButtonBehaviourList)
            {
                CreateVM(PushButtonBehaviours.OnOffDimming),
                CreateVM(PushButtonBehaviours.OnOffDimmingStore)
            };

            // With the base getter, CurrentConfiguration is still null here, and
            // IsDaliDeviceConfiguration treats null as DALI, so the four-entry list is active
            // until a Switch configuration is set.
            ReloadPushButtonBehaviourList();

            IsReadOnly = false;
        }

        /// <summary>
        /// Picks the text converter by the enum's exact runtime type. Any other enum type throws
        /// ArgumentException, so every new picker enum needs its own branch here.
        /// </summary>
        private static PickerItemViewModel CreateVM(Enum option)
        {
            string text;
            var optionType = option.GetType();

            if (optionType == typeof(PushButtonBehaviours))
                text = Utils.Utils.ConvertPushbuttonBehaviourToString((PushButtonBehaviours)option);
            else if (optionType == typeof(StatesAfterFailure))
                text = Utils.Utils.ConvertStateAfterPowerFailureValueToString((StatesAfterFailure)option);
            else if (optionType == typeof(SwitchOnModeState))
                text = Utils.Utils.ConvertSwitchOnModeToString((SwitchOnModeState)option);
            else if (optionType == typeof(TwDetectionModes))
                text = Utils.Utils.ConvertTwDetectionModeValueToString((TwDetectionModes)option);
            else
                throw new ArgumentException("Invalid argument type", nameof(option));

            return new PickerItemViewModel(option, text);
        }

        private void ReloadPushButtonBehaviourList()
        {
            PushButtonBehaviourList = IsDaliDeviceConfiguration ? _daliPushButtonBehaviourList : _switchPushButtonBehaviourList;
        }

        /// <summary>
        /// The setter reloads the push-button list before raising all property changes, so bindings
        /// re-read a list that matches the new controller type. For example, switching to a Switch
        /// configuration shrinks the picker to two entries.
        /// </summary>
        protected virtual Configuration CurrentConfiguration
        {
            get { return _currentConfiguration; }
            set
            {
                _currentConfiguration = value;
                ReloadPushButtonBehaviourList();
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Like CurrentConfiguration, setting this raises a change notification for every property,
        /// because several flags depend on it.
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

        /// <summary>
        /// A missing configuration gives an empty string and an empty name gives "-". A name that
        /// matches a preset for the current type is shown in its localized form; any other name is
        /// returned as stored.
        /// </summary>
        public string CurrentConfigurationName
        {
            get
            {
                if (CurrentConfiguration == null)
                    return string.Empty;

                var name = CurrentConfiguration.Name;

                if (string.IsNullOrEmpty(name))
                    return "-";

                if (IsPresetConfiguration(name))
                {
                    return name.GetLocalizedProfileTypeName();
                }

                return name;
            }
        }

        /// <summary>
        /// Follows the same steps as CurrentConfigurationName, but localizes preset descriptions
        /// using the configuration's controller type.
        /// </summary>
        public string CurrentConfigurationDescription
        {
            get
            {
                if (CurrentConfiguration == null)
                    return string.Empty;

                var description = CurrentConfiguration.Description;

                if (string.IsNullOrEmpty(description))
                    return "-";

                if (IsPresetConfiguration(description))
                {
                    return description.GetLocalizedProfileTypeDescription(CurrentConfiguration.Type);
                }

                return description;
            }
        }

        /// <summary>
        /// True for every controller type except Switch, and also when no configuration is set. The
        /// description texts below use it to choose between DALI and switch wording.
        /// </summary>
        protected bool IsDaliDeviceConfiguration => CurrentConfiguration?.Type != ControllerType.Switch;

        public string LightRegulationDescription => IsDaliDeviceConfiguration ?
            AppResources.LightRegulationDescription
            : AppResources.LightRegulationDescriptionSwitch;

        public string DaylightRegulationDescription => IsDaliDeviceConfiguration ?
            AppResources.DaylightRegulationDescription
            : AppResources.DaylightRegulationDescriptionSwitch;

        public string AutoSwitchOffDescription => IsDaliDeviceConfiguration ?
            AppResources.AutoSwitchOffDescription
            : AppResources.AutoSwitchOffDescriptionSwitch;

        public string AutoSwitchOnDescription => IsDaliDeviceConfiguration ?
            AppResources.AutoSwitchOnDescription
            : AppResources.AutoSwitchOnDescriptionSwitch;

        /// <summary>
        /// Switch devices always get the switch text. DALI devices choose between the sensor and
        /// no-sensor texts from the subclass's HasLightSensor.
        /// </summary>
        public string MotionDetectionDescription
        {
            get
            {
                if (!IsDaliDeviceConfiguration)
                    return AppResources.MotionDetectionDescriptionSwitch;

                return HasLightSensor ? AppResources.MotionDetectionDescription : AppResources.MotionDetectionNoSensorDescription;
            }
        }

        public string SwitchOffDelayDescription => IsDaliDeviceConfiguration ?
            AppResources.SwitchOffDelayDescription
            : AppResources.SwitchOffDelayDescriptionSwitch;

        public string AutomaticSwitchOnDescription => IsDaliDeviceConfiguration ?
            AppResources.AutomaticSwitchOnDescription
            : AppResources.AutomaticSwitchOnDescriptionSwitch;

        public string ActivateStandbyLevelDescription => IsDaliDeviceConfiguration ?
            AppResources.ActivateStandbyLevelDescription
            : AppResources.ActivateStandbyLevelDescriptionSwitch;

        public string StandbyLevelDescription => AppResources.StandbyLevelDescription;
        public string MinTwLevelDescription => AppResources.MinTwDescription;
        public string MaxTwLevelDescription => AppResources.MaxTwDescription;
        public string TwDetectionModeDescription => AppResources.TwDetectionDescription;
        public string StandByTimeDescription => IsDaliDeviceConfiguration
            ? AppResources.StandByTimeDescription
            : AppResources.StandByTimeDescriptionSwitch;

        public string StateAfterPowerFailureDescription => AppResources.StateAfterPowerFailureDescription;

        /// <summary>
        /// Reads PushButtonBehaviour and StandByTime, so it needs the properties created by Start.
        /// For OnOff, OnOffDimming and OnOffDimmingStore, a standby time of 65535 (the ushort
        /// maximum) selects the infinite-standby wording. On has a single text and any other value
        /// yields an empty string. OnPushButtonBehaviorChanged re-raises this property.
        /// </summary>
        public string PushButtonBehaviourDescription
        {
            get
            {
                switch (PushButtonBehaviour.Value)
                {
                    case PushButtonBehaviours.OnOff:
                        return StandByTime.Value != 65535
                            ? AppResources.PbOnOffDescription
                            : AppResources.PbOnOffWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.OnOffDimming:
                        return StandByTime.Value != 65535
                            ? AppResources.PbOnOffDimmingDescription
                            : AppResources.PbOnOffDimmingWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.OnOffDimmingStore:
                        return StandByTime.Value != 65535
                            ? AppResources.PbOnOffDimmingDoublePushDescription
                            : AppResources.PbOnOffDimmingDoublePushWithInfiniteStandbyDescription;

                    case PushButtonBehaviours.On:
                        return AppResources.PbOnDescription;

                    default:
                        return string.Empty;
                }
            }
        }

        public string MaxLightLevelDescription => AppResources.MaxLightLevelDescription;
        public string MinLightLevelDescription => AppResources.MinLightLevelDescription;

        public ConfigurationModifyProperty<string> Name { get; set; }

        public ConfigurationModifyProperty<string> Description { get; set; }

        public IList<PickerItemViewModel> StateAfterPowerFailureList { get; set; }

        public IList<PickerItemViewModel> SwitchOnModeList { get; set; }

        public IList<PickerItemViewModel> TwDetectionModeList { get; set; }

        public IList<PickerItemViewModel> PushButtonBehaviourList { get; set; }

        // light regulation
        public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOff { get; private set; }
        public ConfigurationModifyProperty<bool> LightRegulationAutoSwitchOn { get; private set; }
        public ConfigurationModifyProperty<bool> MotionDetectionActive { get; private set; }
        public ConfigurationModifyProperty<bool> DayLightRegulationActive { get; private set; }
        public ConfigurationModifyProperty<ushort> DayLightRegulationValue { get; private set; }
        public ConfigurationModifyProperty<byte> SwitchOnMode { get; private set; }
        public ConfigurationModifyProperty<byte> Tolerance { get; private set; }
        public ConfigurationModifyProperty<byte> SwitchOnLevel { get; private set; }

        // presence detection
        public ConfigurationModifyProperty<bool> MotionDetectionAutomaticSwitchOn { get; private set; }

        // advanced settings
        public ConfigurationModifyProperty<bool> ActivateStandbyLevel { get; private set; }

        public ConfigurationModifyProperty<bool> ActivateDimmingViaPushButton { get; private set; }
        public ConfigurationModifyProperty<byte> StandbyLevel { get; private set; }
        public ConfigurationModifyProperty<ushort> StandByTime { get; private set; }
        public ConfigurationModifyProperty<ushort> SwitchOffDelayValue { get; private set; }
        public ConfigurationModifyProperty<byte> MinLightLevel { get; private set; }
        public ConfigurationModifyProperty<byte> MaxLightLevel { get; private set; }
        public ConfigurationModifyProperty<ushort> MinTwLevel { get; private set; }
        public ConfigurationModifyProperty<ushort> MaxTwLevel { get; private set; }
        public ConfigurationModifyProperty<TwDetectionModes> TwDetectionMode { get; private set; }
        public ConfigurationModifyProperty<StatesAfterFailure> StateAfterPowerFailure { get; private set; }
        public ConfigurationModifyProperty<PushButtonBehaviours>PushButtonBehaviour { get; private set; }

        /// <summary>
        /// Subclasses override this; StopPirTestAsync re-raises it after the test stops.
        /// </summary>
        public virtual bool IsTestMode => false;
        /// <summary>
        /// Hidden in read-only mode. When no class parameter is set, the screen counts as creating
        /// a new configuration, so the button is shown.
        /// </summary>
        public bool IsLoadBasisConfigurationVisible => !IsReadOnly && (ClassParameter?.IsCreatingNew ?? true);
        public bool AdvancedButtonIsVisible => IsDaliDeviceConfiguration;
        public virtual bool IsSetManuallyButtonShown => true;
        public virtual bool IsSwitchOnLevelPickerVisible { get; set; }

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
            get { return _showPresenceDetectionParameters; }
            set
            {
                _showPresenceDetectionParameters = value;

                RaisePropertyChanged(() => ShowPresenceDetectionParameters);
            }
        }

        /// <summary>
        /// True only for non-switch configurations whose stored switch-on mode byte equals 1.
        /// </summary>
        public bool IsVisibleSetManuallySwitchOnLevel => IsDaliDeviceConfiguration && SwitchOnMode.Value == 1;

        /// <summary>
        /// The picker binds an int, but the value is stored as a byte. An unchanged value returns
        /// early without a notification. Otherwise the byte is written and the visibility of the
        /// manual switch-on level control is raised again.
        /// </summary>
        public int SelectedSwitchOnMode
        {
            get { return SwitchOnMode.Value; }
            set
            {
                var val = (byte)value;

                if (SwitchOnMode.Value == val)
                    return;

                SwitchOnMode.Value = val;

                RaisePropertyChanged(() => IsVisibleSetManuallySwitchOnLevel);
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

        /// <summary>
        /// Computed directly from the members rather than from the group map. While daylight
        /// regulation is on, it checks the regulation value, tolerance and auto switch-off, and
        /// checks auto switch-on only when auto switch-off is enabled. While it is off, it checks
        /// the switch-on mode and level instead, and changes to the daylight settings are ignored.
        /// </summary>
        public bool IsLightSensorGroupModified
        {
            get
            {
                if (DayLightRegulationActive.Value)
                {
                    return DayLightRegulationActive.IsModified
                        || DayLightRegulationValue.IsModified
                        || LightRegulationAutoSwitchOff.IsModified
                        || (LightRegulationAutoSwitchOff.Value && LightRegulationAutoSwitchOn.IsModified)
                        || Tolerance.IsModified;
                }

                return DayLightRegulationActive.IsModified || SwitchOnMode.IsModified || SwitchOnLevel.IsModified;
            }
        }

        /// <summary>
        /// With motion detection off, only a change to the enable flag itself counts, so edited
        /// delay or auto switch-on values do not mark the group. With it on, IsGroupModified scans
        /// the map entries whose group name is "IsMotionDetectionGroupModified".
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
        /// CallerMemberName yields "IsAdvancedSettingsGroupModified" here, so only map entries
        /// registered with that group expression count.
        /// </summary>
        public bool IsAdvancedSettingsGroupModified => IsGroupModified();

        /// <summary>
        /// True on every platform except iOS.
        /// </summary>
        public bool HasShadow => Device.RuntimePlatform != Device.iOS;

        public bool IsOffline => IsCurrentControllerOffline;

        public virtual bool IsAutoCalibrateShown => false;

        /// <summary>
        /// Hides the base property with a typed view. A null parameter stays null; a parameter of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public new Parameter ClassParameter => (Parameter)base.ClassParameter;

        public virtual bool IsTestModeSupported => false;

        public bool IsSwitchOnLimitModified => DayLightRegulationValue.IsModified;
        public bool IsSwitchOffLimitModified => Tolerance.IsModified;
        /// <summary>
        /// These bound the switch-off limit control. For example, a regulation value of 100 gives a
        /// range of 105 to 350.
        /// </summary>
        public int SwitchOffLimitMinValue => DayLightRegulationValue.Value + ToleranceMinValue;
        public int SwitchOffLimitMaxValue => DayLightRegulationValue.Value + ToleranceMaxValue;
        public int SwitchOnLimit
        {
            get { return DayLightRegulationValue.Value; }
            set
            {
                if (DayLightRegulationValue.Value == value)
                    return;

                DayLightRegulationValue.Value = (ushort)value;
            }
        }

        /// <summary>
        /// The getter adds the tolerance, clamped to 5..250, to the regulation value and caches the
        /// result. With a regulation value of 100: tolerance 3 gives 105, tolerance 40 gives 140,
        /// and tolerance 255 gives 350.
        /// </summary>
        public int SwitchOffLimit
        {
            get
            {
                var dayLightRegulationValue = DayLightRegulationValue.Value;
                var toleranceValue = Tolerance.Value;
                _switchOffLimit = toleranceValue < ToleranceMinValue
                    ? dayLightRegulationValue + ToleranceMinValue
                    : toleranceValue > ToleranceMaxValue
                        ? dayLightRegulationValue + ToleranceMaxValue
                        : dayLightRegulationValue + toleranceValue;
                return _switchOffLimit;
            }
            // Compares against the cache written by the last get, stores the new limit, derives
            // the tolerance from it through UpdateTolerance, and then raises the modified flag for
            // the limit.
            set
            {
                if (value == _switchOffLimit)
                    return;

                _switchOffLimit = value;

                UpdateTolerance();

                RaisePropertyChanged(() => IsSwitchOffLimitModified);
            }
        }

        /// <summary>
        /// Saving requires a reachable controller as well as the subclass's IsSaveNeeded;
        /// SaveCommand uses the same test for CanExecute.
        /// </summary>
        public virtual bool CanSave => !IsCurrentControllerOffline && IsSaveNeeded;

        public bool IsDimController => IsDaliDeviceConfiguration;
        /// <summary>
        /// An infinite standby time is allowed only on dim controllers, and an infinite delay time
        /// is never allowed.
        /// </summary>
        public bool IsInfiniteAllowedInStandByTime => IsDimController;
        public bool IsInfiniteAllowedInDelayTime => false;
        /// <summary>
        /// Only DaliBt and DaliEcoBt support tunable white; with no configuration the result is
        /// false.
        /// </summary>
        public bool SupportsTunableWhite => CurrentConfiguration?.Type == ControllerType.DaliBt || CurrentConfiguration?.Type == ControllerType.DaliEcoBt;
        /// <summary>
        /// Name and Description are checked directly, while the three sections use the group
        /// getters above with their section-specific rules.
        /// </summary>
        public virtual bool IsConfigurationModified => Name.IsModified || Description.IsModified || IsLightSensorGroupModified || IsMotionDetectionGroupModified || IsAdvancedSettingsGroupModified;

        public bool IsReadOnly { get; protected set; }
        public bool IsLuxEyeS => CurrentConfiguration?.Type == ControllerType.Switch;
        public virtual bool IsLoadConfigurationButtonShown => false;

        /// <summary>
        /// Inverse of the SwitchOffLimit getter, with a regulation value of 100 in these examples.
        /// A limit of 130 gives tolerance 30, and a limit of 102 gives 2, which is raised to 5. A
        /// limit of 400 gives 300, which is capped at 250. A limit of 100 or less gives zero or
        /// less, and Tolerance is left unchanged. No write happens when the result already equals
        /// the current tolerance.
        /// </summary>
        private void UpdateTolerance()
        {
            var tolerance = _switchOffLimit - DayLightRegulationValue.Value;

            if (tolerance > ToleranceMaxValue)
                tolerance = ToleranceMaxValue;

            if (tolerance > 0 && tolerance != Tolerance.Value)
                Tolerance.Value = tolerance > ToleranceMinValue ? (byte)tolerance : (byte)ToleranceMinValue;
        }

        /// <summary>
        /// Builds every tracked property, passing each one its group flag expression and callbacks
        /// for the regulation value, motion detection, switch-off delay, push-button behaviour and
        /// tunable-white mode. The try block contains no await, so on success this finishes
        /// synchronously inside Start. On an exception, the properties assigned so far stay set,
        /// the later ones remain null, and the error is logged and shown.
        /// </summary>
        private async Task CreatePropertiesAsync()
        {
            try
            {
                Name = CreateModifyProperty(info => info.Name);

                Description = CreateModifyProperty(info => info.Description);

                DayLightRegulationActive = CreateModifyProperty(parameters => parameters.DayLightRegulation, () => IsLightSensorGroupModified);

                DayLightRegulationValue = CreateModifyProperty(parameters => parameters.RegulationValue, () => IsLightSensorGroupModified, OnLightRegulationChanged);

                Tolerance = CreateModifyProperty(parameters => parameters.Tolerance, () => IsLightSensorGroupModified);

                LightRegulationAutoSwitchOff = CreateModifyProperty(parameters => parameters.LsAutomaticSwitchOff, () => IsLightSensorGroupModified);

                LightRegulationAutoSwitchOn = CreateModifyProperty(parameters => parameters.LsAutomaticSwitchOn, () => IsLightSensorGroupModified);

                SwitchOnMode = CreateModifyProperty(parameters => parameters.SwitchOnMode, () => IsLightSensorGroupModified);

                SwitchOnLevel = CreateModifyProperty(parameters => parameters.SwitchOnLevel, () => IsLightSensorGroupModified);

                MotionDetectionActive = CreateModifyProperty(parameters => parameters.MotionDetection, () => IsMotionDetectionGroupModified, OnMotionDetectionActiveChanged);

                SwitchOffDelayValue = CreateModifyProperty(parameters => parameters.SwitchOffDelayTime, () => IsMotionDetectionGroupModified, OnSwitchOffDelayValueChanged);

                MotionDetectionAutomaticSwitchOn = CreateModifyProperty(parameters => parameters.MdAutomaticSwitchOn, () => IsMotionDetectionGroupModified);

                ActivateStandbyLevel = CreateModifyProperty(parameters => parameters.StandByLevelState, () => IsAdvancedSettingsGroupModified);

                StandbyLevel = CreateModifyProperty(parameters => parameters.StandByLevel, () => IsAdvancedSettingsGroupModified);

                StandByTime = CreateModifyProperty(parameters => parameters.StandByTime, () => IsAdvancedSettingsGroupModified);

                StateAfterPowerFailure = CreateModifyProperty(parameters => parameters.StateAfterPowerFailure, () => IsAdvancedSettingsGroupModified);

                PushButtonBehaviour = CreateModifyProperty(parameters => parameters.PushButtonBehaviour, () => IsAdvancedSettingsGroupModified, OnPushButtonBehaviorChanged);

                MaxLightLevel = CreateModifyProperty(parameters => parameters.MaxLightLevel, () => IsAdvancedSettingsGroupModified);

                MinLightLevel = CreateModifyProperty(parameters => parameters.MinLightLevel, () => IsAdvancedSettingsGroupModified);

                MaxTwLevel = CreateModifyProperty(parameters => parameters.MaxTwLevel, () => IsAdvancedSettingsGroupModified);

                MinTwLevel = CreateModifyProperty(parameters => parameters.MinTwLevel, () => IsAdvancedSettingsGroupModified);

                TwDetectionMode = CreateModifyProperty(parameters => parameters.TwDetectionMode, () => IsAdvancedSettingsGroupModified, OnUpdateTwMode);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(CreatePropertiesAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(ex.Message, 2000);
            }
        }

        /// <summary>
        /// Used as the update callback for the switch-off delay: a zero value is replaced by 1.
        /// </summary>
        private void OnSwitchOffDelayValueChanged(ushort value)
        {
            if (value == 0)
                SwitchOffDelayValue.Value = 1;
        }

        /// <summary>
        /// Used as the update callback for the regulation value: a zero value is replaced by 80.
        /// </summary>
        private void OnLightRegulationChanged(ushort value)
        {
            if (value == 0)
                DayLightRegulationValue.Value = 80;
        }

        /// <summary>
        /// In demo state, mirrors the chosen mode onto the controller's live TwPresent parameter.
        /// NotPresent maps to NotPresent, while Present and Automatic both map to Present. The
        /// event is then published so subscribers see the simulated state. In every state, the
        /// visibility of the min/max tunable-white fields is raised afterwards.
        /// </summary>
        private async void OnUpdateTwMode(TwDetectionModes twDetectionModes)
        {
            if (ActiveController != null && ActiveController.State == ControllerState.Demo)
            {
                var param = ActiveController.LiveData.GetParameter<ControllerCommunication.Controller.TwPresent>(x => x.TwPresent);
                param.Value = twDetectionModes == TwDetectionModes.NotPresent
                    ? ControllerCommunication.Controller.TwPresent.NotPresent
                    : ControllerCommunication.Controller.TwPresent.Present;
                EventAggregator.Publish<TwPresentStatusChangedEvent, PcsParameter>(param);
            }

            RaisePropertyChanged(() => AreMinMaxTwShown);
        }

        private void OnPushButtonBehaviorChanged(PushButtonBehaviours pushButtonBehaviour)
        {
            RaisePropertyChanged(() => PushButtonBehaviourDescription);
        }

        /// <summary>
        /// Turning motion detection off also clears the standby-level activation; turning it on
        /// leaves that setting as it was.
        /// </summary>
        private void OnMotionDetectionActiveChanged(bool isMotionDetectionActive)
        {
            if (!isMotionDetectionActive)
                ActivateStandbyLevel.Value = false;
        }

        /// <summary>
        /// CallerMemberName fills groupName with the calling property's name, and entries match by
        /// exact string equality with the stored group name. Entries with a null name are skipped.
        /// </summary>
        private bool IsGroupModified([CallerMemberName]string groupName = "")
        {
            return _modifyPropertyDictionary.Any(kv => (kv.Value != null && kv.Value.Equals(groupName)) && kv.Key.IsModified);
        }

        /// <summary>
        /// A null group expression is stored as an empty string, which no group getter's caller
        /// name can match. For IsGroupModified to find an entry, GetPropertyName must return the
        /// group flag's property name. Registering the same property twice throws from
        /// Dictionary.Add.
        /// </summary>
        protected void ConfigureModifyProperty(IModifyProperty property, Expression<Func<bool>> groupProperty)
        {
            string dependantPropertyName = groupProperty != null ? groupProperty.GetPropertyName() : string.Empty;
            _modifyPropertyDictionary.Add(property, dependantPropertyName);
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one handler per property even when
        /// this runs again. Removing a handler that was never attached does nothing.
        /// </summary>
        protected virtual void EnsureAllPropertiesAreSubscribed()
        {
            foreach (var modifyProperty in _modifyPropertyDictionary.Keys)
            {
                modifyProperty.PropertyChanged -= ModifyPropertyChanged;
                modifyProperty.PropertyChanged += ModifyPropertyChanged;

            }
        }

        /// <summary>
        /// Reacts only to IsModified changes. It raises the property named by the sender's group
        /// entry, then refreshes the save command's CanExecute and the modified and save flags. A
        /// sender missing from the map still refreshes the save state.
        /// </summary>
        protected void ModifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ModifyProperty<bool>.IsModified))
                return;

            var modifyProperty = sender as IModifyProperty;

            if (modifyProperty != null && (_modifyPropertyDictionary.ContainsKey(modifyProperty)))
            {
                string groupName = _modifyPropertyDictionary[modifyProperty];
                RaisePropertyChanged(groupName);
            }

            _saveCommand?.ChangeCanExecute();
            RaisePropertyChanged(() => IsConfigurationModified);
            RaisePropertyChanged(() => IsSaveNeeded);
            RaisePropertyChanged(() => CanSave);
            RaisePropertyChanged(() => SaveCommand);
        }

        /// <summary>
        /// Looks up a preset by name for the current controller type, using the Dali type when no
        /// configuration is set. A non-null profile means the name belongs to a preset.
        /// </summary>
        protected bool IsPresetConfiguration(string name)
        {
            var controllerType = CurrentConfiguration?.Type ?? ControllerType.Dali;
            var profile = _configurationDataStore.GetPresetConfiguration(name, controllerType);
            return profile != null;
        }

        public System.Windows.Input.ICommand StopTestModeCommand => _stopTestModeCommand
                                                                    ?? (_stopTestModeCommand = new Command(StopPirTestAsync));

        /// <summary>
        /// On success, refreshes IsTestMode and the switch-off delay display. Any exception from
        /// the stop call is tracked as a warning and its message is shown to the user.
        /// </summary>
        private async void StopPirTestAsync()
        {
            try
            {
                await ActiveController.StopPirTestAsync();

                RaisePropertyChanged(() => IsTestMode);
                RaisePropertyChanged(() => SwitchOffDelayValue);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(StopPirTestAsync));
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        public System.Windows.Input.ICommand SetManuallyCommand => _setManuallyCommand
                                                                 ?? (_setManuallyCommand = new Command(SetManuallySwitchOnLevel));

        private void SetManuallySwitchOnLevel()
        {
            ShowViewModel<SwitchOnLevelViewModel>();
        }

        /// <summary>
        /// The body repeats the CanExecute conditions, so an execution arriving while busy or
        /// unsavable does nothing. IsBusy is set around SaveAsync and reset in finally, even if the
        /// save throws.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(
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
        /// On the first save, PreviousConfiguration is null, so a clone of the current
        /// configuration is inserted and kept. Later saves apply the current values onto that
        /// stored object and update it. For example, saving a new configuration twice results in
        /// one InsertAsync followed by one UpdateAsync.
        /// </summary>
        protected virtual async Task SaveAsync()
        {
            try
            {
                if (PreviousConfiguration == null)
                {
                    PreviousConfiguration = CurrentConfiguration.Clone();
                    await _configurationDataStore.InsertAsync(PreviousConfiguration);
                }
                else
                {
                    PreviousConfiguration.Apply(CurrentConfiguration);
                    await _configurationDataStore.UpdateAsync(PreviousConfiguration);
                }

                RaiseAllPropertiesChanged();
                // Only modal screens with an OnClose callback run it and Cancel; the success
                // dialog follows in every successful case.
                if (ClassParameter?.OnClose != null && ClassParameter.IsModal)
                {
                    ClassParameter.OnClose?.Invoke();
                    Cancel();
                }

                await UserDialogs.ShowSuccessDialogAsync(AppResources.SaveConfigurationSuccess);
            }
            catch (Exception ex)
            {
                // Any failure is tracked and the user sees the generic save-error text, not the
                // exception message.
                Track.TrackWarning(ex, GetType().Name, nameof(SaveAsync));
                await UserDialogs.ShowErrorDialogAsync(AppResources.SaveConfigurationError);
            }
        }

        /// <summary>
        /// The work is posted to the main thread, so callers on any thread get their UI
        /// notifications there. The save command's CanExecute is refreshed before the base raises
        /// every property.
        /// </summary>
        public override void RaiseAllPropertiesChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _saveCommand?.ChangeCanExecute();
                base.RaiseAllPropertiesChanged();
            });
        }

        /// <summary>
        /// The action comes from the subclass's abstract SelectBasisConfiguration.
        /// </summary>
        public System.Windows.Input.ICommand SelectBasisConfigurationCommand => _selectBasisConfigurationCommand ?? (_selectBasisConfigurationCommand = new Command(SelectBasisConfiguration));

        public System.Windows.Input.ICommand ExpandDaylightRegulationCommand => _expandDaylightRegulationCommand ?? (_expandDaylightRegulationCommand = new Command(ExpandDaylightRegulation));

        /// <summary>
        /// Each of the three expand commands toggles one section flag, and each setter raises its
        /// own change notification.
        /// </summary>
        private void ExpandDaylightRegulation()
        {
            ShowLightSensorParameters = !ShowLightSensorParameters;
        }

        public System.Windows.Input.ICommand ExpandMotionDetectionCommand => _expandMotionDetectionCommand ?? (_expandMotionDetectionCommand = new Command(ExpandMotionDetection));

        private void ExpandMotionDetection()
        {
            ShowPresenceDetectionParameters = !ShowPresenceDetectionParameters;
        }

        public System.Windows.Input.ICommand ExpandAdvancedSettingsCommand => _expandAdvancedSettingsCommand ?? (_expandAdvancedSettingsCommand = new Command(ExpandAdvancedSettings));

        private void ExpandAdvancedSettings()
        {
            ShowAdvancedParameters = !ShowAdvancedParameters;
        }

        public System.Windows.Input.ICommand GoToControllersListCommand => _goToControllersListCommand ?? (_goToControllersListCommand = new Command(GoToControllersList));

        private void GoToControllersList()
        {
            ShowAsCleanViewModel<AvailableControllerListViewModel>();
        }


        public System.Windows.Input.ICommand ChangeCanBeEditableCommand => _changeCanBeEditableCommand ?? (_changeCanBeEditableCommand = new Command(ChangeCanBeEditable));

        private void ChangeCanBeEditable()
        {
        }

        public System.Windows.Input.ICommand EditNameCommand => _editNameCommand
                                                               ?? (_editNameCommand = new Command(
                                                                    async () => { await OnEditNameAsync(); },
                                                                    CanEditNameOrDescription));

        /// <summary>
        /// The prompt is prefilled with the current name. Cancelling or confirming an empty text
        /// returns false and changes nothing. Longer input is cut to 16 characters, so "Conference
        /// room east" becomes "Conference room ". The value is written through Name, so change
        /// tracking and the save state see it, and the display name is then refreshed.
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

            var promptResult = await _userDialogs.PromptAsync(prompt);

            if (promptResult.Ok && !string.IsNullOrEmpty(promptResult.Text))
            {
                var name = promptResult.Text;
                if (name.Length > 16)
                    name = promptResult.Text.Substring(0, 16);

                Name.Value = name;
                RaisePropertyChanged(() => CurrentConfigurationName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing class parameter counts as not read-only. Editing is disabled when no
        /// configuration is set or when its name matches a preset.
        /// </summary>
        private bool CanEditNameOrDescription()
        {
            return !(ClassParameter?.IsReadOnly ?? false)
                && CurrentConfiguration != null
                && !IsPresetConfiguration(CurrentConfiguration.Name);
        }

        public System.Windows.Input.ICommand EditDescriptionCommand => _editDescriptionCommand
                                                                       ?? (_editDescriptionCommand = new Command(
                                                                           async () => { await OnEditDescriptionAsync(); },
                                                                           CanEditNameOrDescription));


        /// <summary>
        /// Works like OnEditNameAsync, but for the description, with input cut to 128 characters
        /// and the display description refreshed.
        /// </summary>
        private async Task<bool> OnEditDescriptionAsync()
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

            var promptResult = await _userDialogs.PromptAsync(prompt);

            if (promptResult.Ok && !string.IsNullOrEmpty(promptResult.Text))
            {
                var description = promptResult.Text;
                if (description.Length > 128)
                    description = promptResult.Text.Substring(0, 128);
                Description.Value = description;
                RaisePropertyChanged(() => CurrentConfigurationDescription);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Detaches the change handlers from every registered property, then runs OnClose, which
        /// SaveAsync may already have run for a modal screen, and finally hands over to the base
        /// cleanup.
        /// </summary>
        public override Task Cleanup()
        {
            foreach (var modifyProperty in _modifyPropertyDictionary.Keys)
            {
                modifyProperty.PropertyChanged -= ModifyPropertyChanged;
            }

            ClassParameter?.OnClose?.Invoke();

            return base.Cleanup();
        }

        /// <summary>
        /// The order matters: the properties must be created, and registered through the subclass,
        /// before EnsureAllPropertiesAreSubscribed walks the map.
        /// </summary>
        public override async void Start()
        {
            base.Start();

            await CreatePropertiesAsync();
            EnsureAllPropertiesAreSubscribed();
        }
    }
}
