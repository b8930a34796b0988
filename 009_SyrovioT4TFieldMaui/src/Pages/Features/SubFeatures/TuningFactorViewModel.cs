/*
 * Lets the user view and change a driver's light output, either as a tuning factor percentage or,
 * when the tuning factor feature is disabled but an operating current is set, directly as an
 * operating current. The constructor reads the current configuration to decide NFC3 handling, the
 * enable state and the lock. It creates the edit commands only when editing is allowed. Input
 * arrives as a percentage through UpdateCurrentValue or as an absolute output through the popup
 * opened by SetDirectValue. Both paths end in OnChangeOutputValue, which writes the feature
 * values, recalculates the PWM value and refreshes CurrentOutput. Output is shown in lumen when a
 * reference lumen output exists, otherwise in milliampere, or in percent for LEDSet2.
 */
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public class TuningFactorViewModel : BaseFeatureViewModel
    {
        #region Fields

        /// <summary>
        /// Key into NFC3ConstantDictionary whose min and max values replace the physical operating
        /// current limits on NFC3 tags; every lookup uses the indexer, so an NFC3 configuration
        /// must contain it or a KeyNotFoundException is thrown.
        /// </summary>
        private const string DefaultOpCurrentConstantName = "OTConfig-2:DefaultOpCurrent";
        private const string NominalPwmCycleConstantName = "NominalPwmCycle";
        /// <summary>
        /// PWM cycle used when the configuration has no usable nominal PWM cycle constant.
        /// </summary>
        private const ulong DefaultPwmCycle = 1024;

        private readonly ITuningFactorFeature _tuningFactorFeature;
        private readonly IOperatingCurrentFeature _operatingCurrentFeature;
        private readonly IKeyService _keyService;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        private readonly IConfigurationService _configurationService;
        private readonly IFeatureManager _featureManager;

        private readonly INavigationService _navigationService;
        private IFeature _currentFeature;
        private string ConfigName;

        /// <summary>
        /// Backing value of CurrentOutput, whose unit changes with the mode (mA, lumen or percent).
        /// </summary>
        private int currentOutput;
        private string currentOutputInMa;

        #endregion

        #region Properties

        /// <summary>
        /// True when the current configuration lists "NFC3" among its interface types; set once in
        /// the constructor.
        /// </summary>
        private bool IsNFC3Tag { get; }

        /// <summary>
        /// Dictinary use to Nfc3 constatnts list.
        /// </summary>
        private Dictionary<string, EcgNFC3Constant> NFC3ConstantDictionary { get; }

       public ICommand SetDirectValue { get; set; }
        public ICommand UpdateCurrentValue { get; set; }
        
        #endregion

        #region ctor

        public TuningFactorViewModel(ITuningFactorFeature tuningFactorFeature, IOperatingCurrentFeature operatingCurrentFeature, IKeyService keyService, Acr.UserDialogs.IUserDialogs userDialogs, IConfigurationService configurationService, IFeatureManager featureManager, INavigationService navigationService) : base(keyService)
        {
            _tuningFactorFeature = tuningFactorFeature;
            _operatingCurrentFeature = operatingCurrentFeature;
            _keyService = keyService;
            _userDialogs = userDialogs;
            _configurationService = configurationService;
            _featureManager = featureManager;
            _currentFeature = tuningFactorFeature;
            _navigationService = navigationService;

            Title = new LocalizedString(() => AppResources.F_NavigationTuning ?? "");
            IsLEDSet2 = (_tuningFactorFeature.OperatingCurrentMode == OperatingCurrentMode.LEDSet2);

            IConfiguration currentconfiguration = configurationService.GetCurrentConfiguration();
            IsNFC3Tag = currentconfiguration.InterfaceTypes.Contains("NFC3");
            ConfigName = currentconfiguration.BasicCode;
            NFC3ConstantDictionary = configurationService.GetConfigurationNFC3ConstantDictionary();

            // Without master password protection, a nonzero operating current also enables the
            // page.
            if (IsMasterPasswordProtected)
            {
                IsEnabled = _currentFeature.Info.IsEnabled;
            }
            else
            {
                IsEnabled = _currentFeature.Info.IsEnabled || _operatingCurrentFeature.OperatingCurrent != 0;
            }
            // Regardless of master password protection, a disabled tuning factor feature still
            // leaves the page enabled when an operating current is set.
            if (!_tuningFactorFeature.Info.IsEnabled)
            {
                if (_operatingCurrentFeature.OperatingCurrent != 0)
                {
                    IsEnabled = true;
                }
            }
            Lock = _currentFeature.Info.Lock;

            // The alert runs fire-and-forget on a thread-pool task, so construction does not wait
            // for the user to dismiss it.
            if (!IsEnabled && Lock == ProtectionLock.None && !IsMasterPasswordProtected)
            {
                _ = Task.Run(async () =>
                {
                    await userDialogs.AlertAsync(AppResources.F_TuningFactorDisableMessage);
                });
            }

            // The commands stay null when the page is disabled or master-locked, so bound controls
            // have no action to run.
            if (IsEnabled && Lock != ProtectionLock.Master)
            {
                SetDirectValue = new Command(OnSetDirectValue);
                UpdateCurrentValue = new Command<int>(OnUpdateCurrentValue);
            }
        }

        #endregion

        /// <summary>
        /// Fallback mode: with the tuning factor feature disabled, a nonzero operating current and
        /// no LEDSet2, the percentage is read and written as operating current relative to the
        /// maximum level.
        /// </summary>
        private bool IsUsingOperatingCurrent => _tuningFactorFeature.Info.IsEnabled == false && _operatingCurrentFeature.OperatingCurrent != 0 && IsLEDSet2 == false;
        private bool IsLEDSet2 { get; set; }

        #region Voids

        /// <summary>
        /// Opens the direct-value popup prefilled with the current output and its bounds, in the
        /// same unit as CurrentOutput; the popup reports the chosen value back through
        /// OnChangeOutputValue.
        /// </summary>
        private async void OnSetDirectValue()
        {
            Logger.TaggedTrace(nameof(TuningFactorViewModel) + '.' + nameof(OnSetDirectValue), "Open popup for set direct value in TuningFactor");

            SetTuningFactorPopupParameter viewModel = new SetTuningFactorPopupParameter(true);

            viewModel.Value = this.CurrentOutput;
            viewModel.MinValue = this.CurrentOutputMin;
            viewModel.MaxValue = this.CurrentOutputMax;
            viewModel.SetValue = OnChangeOutputValue;

            await _navigationService.ShowPopupAsync(typeof(TuningFactorPopupView), viewModel);
        }

        /// <summary>
        /// Setting TuningFactorValue first recomputes CurrentOutput from the new percentage; that
        /// output is then pushed through OnChangeOutputValue so the feature values and PWM stay
        /// consistent.
        /// </summary>
        void OnUpdateCurrentValue(int newPercentage)
        {
            TuningFactorValue = newPercentage;
            OnChangeOutputValue(CurrentOutput);
        }

        /// <summary>
        /// Converts an absolute output back into feature values; value is in mA in operating
        /// current mode, in percent or mA without a lumen reference, and in lumen otherwise.
        /// </summary>
        void OnChangeOutputValue(int value)
        {
            if (IsUsingOperatingCurrent)
            {
                _operatingCurrentFeature.OperatingCurrent = value;
            }
            else
            {
                if (ReferenceLumenOutput == 0)
                {
                    // Without a lumen reference the value is taken as the percentage itself for
                    // LEDSet2 or a zero operating current; otherwise it is mA relative to the
                    // operating current, e.g. 350 mA with 700 mA operating current gives 50.
                    _tuningFactorFeature.TuningFactor = (IsLEDSet2 || _operatingCurrentFeature.OperatingCurrent == 0) ? value : (int)Math.Round((value / (float)_operatingCurrentFeature.OperatingCurrent) * 100);
                }
                else
                {
                    // Divides by the feature's unscaled reference lumen output, e.g. 800 lm
                    // against a 1000 lm reference gives a tuning factor of 80.
                    _tuningFactorFeature.TuningFactor = (int)Math.Round((value / (float)_tuningFactorFeature.ReferenceLumenOutput) * 100);
                }
            }
            InCaseOfPWMRecalculatePWMValue(value);
            // The CurrentOutput setter runs the PWM recalculation again and raises change
            // notifications for all properties.
            CurrentOutput = value;
        }

        /// <summary>
        /// Asks the tuning factor feature to compute its PWM value from the feature's operating
        /// current, the allowed current range and the PWM cycle length.
        /// </summary>
        void InCaseOfPWMRecalculatePWMValue(int value)
        {
            ulong pwmCycle = DefaultPwmCycle;   //当找不到时设置为1024
            // A present key with a null constant also keeps the default cycle.
            if (NFC3ConstantDictionary.TryGetValue(NominalPwmCycleConstantName, out EcgNFC3Constant constant))
            {
                if (constant != null)
                {
                    pwmCycle = constant.IntDefaultValue;
                }
            }
            long minimumOperatingCurrent = _operatingCurrentFeature.PhysicalMinLevel;
            long maximumOperatingCurrent = _operatingCurrentFeature.PhysicalMaxLevel;
            // NFC3 tags take the current range from the configuration constant instead of the
            // feature's physical levels.
            if (IsNFC3Tag)
            {
                minimumOperatingCurrent = (long)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMinValue;
                maximumOperatingCurrent = (long)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue;
            }
            _tuningFactorFeature.CalcPwmValue(_operatingCurrentFeature.OperatingCurrent,
                                              minimumOperatingCurrent,
                                              maximumOperatingCurrent,
                                              pwmCycle);
        }

        #endregion

        #region Labling

        public int MaximumTuningFactorValue
        {
            // In operating current mode the percentage is relative to the maximum level, so its
            // upper bound is 100.
            get { return IsUsingOperatingCurrent ? 100 : (int)_tuningFactorFeature.MaximumTuningFactor; }
        }

        public int MinimumTuningFactorValue
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    // Lower bound as a share of the maximum current, truncated, e.g. min 100 and
                    // max 1000 give 10.
                    return IsNFC3Tag ? (int)((float)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMinValue
                        / (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue * 100)
                        : (int)((float)_operatingCurrentFeature.PhysicalMinLevel / _operatingCurrentFeature.PhysicalMaxLevel * 100);
                }
                 return (int)_tuningFactorFeature.MinimumTuningFactor;
            }
        }

        public long MaximumTuningFactorValueInMa
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    // Upper bound in mA: the raw maximum current in operating current mode,
                    // otherwise the maximum tuning factor converted through the operating current.
                    return IsNFC3Tag ? (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue : (uint)_operatingCurrentFeature.PhysicalMaxLevel;
                }
                else
                {
                    return GetMilliAmpereValueByTuningFactor((int)_tuningFactorFeature.MaximumTuningFactor);
                }
            }
        }

        public long MinimumTuningFactorValueInMa
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    // Same pattern as the maximum: the raw minimum current, or the minimum tuning
                    // factor converted to mA.
                    return IsNFC3Tag ? (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMinValue : (uint)_operatingCurrentFeature.PhysicalMinLevel;
                }
                else
                {
                    return GetMilliAmpereValueByTuningFactor((int)_tuningFactorFeature.MinimumTuningFactor);
                }
            }
        }

        public int TuningFactorValue
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    if (IsNFC3Tag)
                    {
                        // Operating current as a rounded percentage of the NFC3 maximum, e.g. 350
                        // of 700 gives 50.
                        return (int)(Math.Round(((_operatingCurrentFeature.OperatingCurrent / (float)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue) * 100)));
                    }
                    return (int)Math.Round(((_operatingCurrentFeature.OperatingCurrent / (float)_operatingCurrentFeature.PhysicalMaxLevel) * 100));
                }
                else
                {
                    return (int)_tuningFactorFeature.TuningFactor;
                }
            }
            // Writes the percentage to the feature that matches the mode, then recomputes
            // CurrentOutput and its unit.
            set
            {
                long minLevel;
                long maxLevel;
                if (IsNFC3Tag)
                {
                    minLevel = (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMinValue;
                    maxLevel = (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue;
                }
                else
                {
                    minLevel = (int)_operatingCurrentFeature.PhysicalMinLevel;
                    maxLevel = (int)_operatingCurrentFeature.PhysicalMaxLevel;
                }
                if (IsUsingOperatingCurrent)
                {
                    // Percentage to current, clamped to the level range, e.g. 50 % with a maximum
                    // of 700 gives 350; a result below the minimum is raised to the minimum.
                    long operatingCurrent = (long)Math.Round((value * maxLevel / 100f));
                    if (operatingCurrent < minLevel)
                    {
                        operatingCurrent = minLevel;
                    }
                    else if (operatingCurrent > maxLevel)
                    {
                        operatingCurrent = maxLevel;
                    }
                    _operatingCurrentFeature.OperatingCurrent = operatingCurrent;
                    CurrentOutput = (int)_operatingCurrentFeature.OperatingCurrent;
                    CurrentOutputUnit = AppResources.F_MilliAmpere;
                }
                else
                {
                    // Without a lumen reference, LEDSet2 shows the percentage itself and other
                    // drivers show the resulting mA; with a reference, the scaled lumen output is
                    // shown.
                    _tuningFactorFeature.TuningFactor = value;
                    if (ReferenceLumenOutput == 0)
                    {
                        CurrentOutput = IsLEDSet2 ? (int)_tuningFactorFeature.TuningFactor : GetMilliAmpereValue();
                        CurrentOutputUnit = AppResources.F_MilliAmpere;
                    }
                    else
                    {
                        CurrentOutput = ReferenceLumenOutput;
                        CurrentOutputUnit = AppResources.F_Lumen;
                    }
                }

                // CurrentOutputUnit has no change notification of its own, so the UI picks up the
                // unit written here only through this call.
                OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// mA for the current tuning factor, e.g. operating current 700 and tuning factor 80 give
        /// 560; with a zero operating current the tuning factor itself is returned.
        /// </summary>
        int GetMilliAmpereValue()
        {
            if (_operatingCurrentFeature.OperatingCurrent == 0)
            {
                return (int)_tuningFactorFeature.TuningFactor;
            }
            else
            {
                return (int)(_operatingCurrentFeature.OperatingCurrent * _tuningFactorFeature.TuningFactor / 100);
            }
        }

        /// <summary>
        /// Same conversion as GetMilliAmpereValue, but for a given percentage, used for the min and
        /// max bounds.
        /// </summary>
        int GetMilliAmpereValueByTuningFactor(int tuningFactorValue)
        {
            if (_operatingCurrentFeature.OperatingCurrent == 0)
            {
                return tuningFactorValue;
            }
            else
            {
                return (int)(_operatingCurrentFeature.OperatingCurrent * tuningFactorValue / 100);
            }
        }

        /// <summary>
        /// Reference lumen output scaled by the current tuning factor, e.g. 1000 lm at 80 gives
        /// 800; zero selects the percent or mA display throughout this class.
        /// </summary>
        public int ReferenceLumenOutput
        {
            get
            {
                return (int)(_tuningFactorFeature.ReferenceLumenOutput * _tuningFactorFeature.TuningFactor) / 100;
            }
        }

        public int CurrentOutput
        {
            get { return currentOutput; }
            // Every assignment recalculates PWM and raises change notifications for all
            // properties, including the unit and the secondary mA text.
            set
            {
                currentOutput = value;
                if (IsUsingOperatingCurrent)
                {
                    CurrentOutputInMa = string.Empty;
                    CurrentOutputUnit = AppResources.F_MilliAmpere;
                }
                else
                {
                    if (ReferenceLumenOutput == 0)
                    {
                        CurrentOutputInMa = string.Empty;
                        CurrentOutputUnit = IsLEDSet2 ? "%" : AppResources.F_MilliAmpere;
                    }
                    else
                    {
                        // In lumen mode a secondary text shows the matching mA value, e.g. "560"
                        // followed by the milliampere unit; LEDSet2 shows none.
                        CurrentOutputInMa = IsLEDSet2 == true ? 
                            string.Empty : GetMilliAmpereValue().ToString() + AppResources.F_MilliAmpere;
                        CurrentOutputUnit = AppResources.F_Lumen;
                    }
                }
                InCaseOfPWMRecalculatePWMValue(value);
                OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Popup lower bound in the unit CurrentOutput currently uses: current levels, percent or
        /// mA from the minimum tuning factor, or lumen from the minimum percentage and the
        /// reference lumen output.
        /// </summary>
        public long CurrentOutputMin
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    return IsNFC3Tag ? (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMinValue : (uint)_operatingCurrentFeature.PhysicalMinLevel;
                }
                else
                {
                    if (ReferenceLumenOutput == 0)
                    {
                        return IsLEDSet2 ? (int)_tuningFactorFeature.MinimumTuningFactor : GetMilliAmpereValueByTuningFactor((int)_tuningFactorFeature.MinimumTuningFactor);
                    }
                    else
                    {
                        return (int)(this.MinimumTuningFactorValue * _tuningFactorFeature.ReferenceLumenOutput / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Popup upper bound, built the same way as CurrentOutputMin from the maximum values.
        /// </summary>
        public long CurrentOutputMax
        {
            get
            {
                if (IsUsingOperatingCurrent)
                {
                    return IsNFC3Tag ? (uint)NFC3ConstantDictionary[DefaultOpCurrentConstantName].Value.IntMaxValue : (uint)_operatingCurrentFeature.PhysicalMaxLevel;
                }
                else
                {
                    if (ReferenceLumenOutput == 0)
                    {
                        return IsLEDSet2 ? (int)_tuningFactorFeature.MaximumTuningFactor : GetMilliAmpereValueByTuningFactor((int)_tuningFactorFeature.MaximumTuningFactor);
                    }
                    else
                    {
                        return (int)(this.MaximumTuningFactorValue * _tuningFactorFeature.ReferenceLumenOutput / 100);
                    }
                }
            }
        }

        public string CurrentOutputInMa
        {
            get { return currentOutputInMa; }
            set
            {
                currentOutputInMa = value;
                // Raises only its own notification, unlike CurrentOutput, which refreshes every
                // property.
                OnPropertyChanged(nameof(CurrentOutputInMa));
            }
        }

        /// <summary>
        /// Has no notification; a new unit reaches the UI through the OnAllPropertiesChanged calls
        /// in the TuningFactorValue and CurrentOutput setters.
        /// </summary>
        public string CurrentOutputUnit { get; set; }

        /// <summary>
        /// Data handed to the direct-value popup: the start value, its bounds in the current output
        /// unit, and the callback that applies the chosen value.
        /// </summary>
        public class SetTuningFactorPopupParameter
        {
            public SetTuningFactorPopupParameter(bool isModal)
            {
            }
            public long Value { get; set; }
            public long MinValue { get; set; }
            public long MaxValue { get; set; }
            /// <summary>
            /// Called with the value the user chooses; OnSetDirectValue passes OnChangeOutputValue
            /// here.
            /// </summary>
            public Action<int> SetValue { get; set; }
        }


        #endregion
    }
}
