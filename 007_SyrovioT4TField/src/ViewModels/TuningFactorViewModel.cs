/*
 * Presents a device's output setting and keeps the backend tuning factor, operating current and
 * PWM values consistent with it. The setting is shown as a tuning factor, or, when tuning is off
 * but an operating current is set, as a percentage of the device's current range. The constructor
 * reads the feature mode, configuration and protection state once, and decides whether the view is
 * enabled and whether the direct-entry command exists. Edits arrive through the TuningFactorValue
 * setter or the popup callback OnChangeOutputValue; both write the backend features first and then
 * assign CurrentOutput. The CurrentOutput setter picks the display unit, recomputes PWM values and
 * raises change notification for every property.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Syrovio.T4TField.ViewModels
{
    internal class TuningFactorViewModel : BaseFeatureViewModel
    {
        #region Fields

        /// <summary>
        /// Last output value shown, in the unit held by CurrentOutputUnit (milliampere, percent or
        /// lumen); written only through CurrentOutput.
        /// </summary>
        private int currentOutput;

        /// <summary>
        /// Secondary milliampere text shown beside a lumen value; empty in the other display modes.
        /// </summary>
        private string currentOutputInMa;

        #endregion Fields

        #region Constructor

        public TuningFactorViewModel(ITuningFactorFeature tuningFactorFeature, IOperatingCurrentData operatingCurrentFeature, IKeyService keyService, IUserDialogs userDialogs, IConfigurationService configurationService)
            : base(keyService)
        {
            this.Title = AppResources.F_NavigationTuning;

            IFeature feature = tuningFactorFeature;

            // LED set 2 mode treats the tuning factor as a plain percentage, so no milliampere or
            // operating-current conversion is applied to it anywhere below.
            IsLEDSet2 = tuningFactorFeature.OperatingCurrentMode == OperatingCurrentMode.LogarithmicPercentInt;

            var currentConfiguration = configurationService.GetCurrentConfiguration();
            // NFC3 tags take current limits and PWM constants from the configuration dictionary
            // instead of the feature's physical levels; the dictionary is loaded only in that
            // case, so every NFC3 lookup below is guarded by IsNFC3Tag.
            IsNFC3Tag = currentConfiguration.InterfaceTypes.Contains("NFC3");

            if (this.IsNFC3Tag)
            {
                this.NFC3ConstantDictionary = configurationService.GetConfigurationNFC3ConstantDictionary();
            }

            // Under master password protection only the feature's own flag counts here, but the
            // check below still enables the view when tuning is off and an operating current is
            // set.
            if (IsMasterPasswordProtected)
            {
                this.IsEnabled = feature.Info.IsEnabled;
            }
            else
            {
                this.IsEnabled = feature.Info.IsEnabled || operatingCurrentFeature.OperatingCurrent != 0;
            }

            if (!tuningFactorFeature.Info.IsEnabled)
            {
                if (operatingCurrentFeature.OperatingCurrent != 0)
                {
                    this.IsEnabled = true;
                }
            }

            this.Lock = feature.Info.Lock;
            this.TuningFactorFeature = tuningFactorFeature;
            this.OperatingCurrentFeature = operatingCurrentFeature;

            // The alert runs on a pool thread without being awaited, so construction finishes
            // before the user dismisses it.
            if (this.IsEnabled == false && this.Lock == ProtectionLock.Unlocked && !this.IsMasterPasswordProtected)
            {
                _ = System.Threading.Tasks.Task.Run(
                async () =>
                {
                    await userDialogs.AlertAsync(AppResources.F_TuningFactorDisableMessage);
                });
            }

            // When the view is disabled or write protected the command stays null, so the
            // direct-entry popup cannot be opened.
            if (this.IsEnabled == true && this.Lock != ProtectionLock.WriteProtected)
            {
                this.SetDirectValue = new MvxCommand(this.OnSetDirectValue);
            }
        }

        #endregion Constructor

        #region Properties

        private ITuningFactorFeature TuningFactorFeature
        {
            get;
        }

        private IOperatingCurrentData OperatingCurrentFeature
        {
            get;
        }

        /// <summary>
        /// True when the value shown is a percentage of the device's current range rather than a
        /// tuning factor; every range, value and unit property branches on it.
        /// </summary>
        private bool IsUsingOperatingCurrent
        {
            get
            {
                return !this.TuningFactorFeature.Info.IsEnabled && this.OperatingCurrentFeature.OperatingCurrent != 0 && !this.IsLEDSet2;
            }
        }

        private bool IsNFC3Tag
        {
            get;
        }

        /// <summary>
        /// Holds the NFC3 constants keyed by name; null when the tag is not NFC3.
        /// </summary>
        private Dictionary<string, EcgNFC3Constant> NFC3ConstantDictionary
        {
            get;
        }

        /// <summary>
        /// Gets or sets the command to show set tuning factor value popup.
        /// </summary>
        public ICommand SetDirectValue
        {
            get;
            set;
        }
        private bool IsLEDSet2 { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the modal popup with the current value and its allowed range, all in the unit
        /// currently displayed; the popup reports the chosen value back through
        /// OnChangeOutputValue.
        /// </summary>
        private void OnSetDirectValue()
        {
            TFTBackend.Logger.TaggedTrace(
                $"{nameof(TuningFactorViewModel)}.{nameof(this.OnSetDirectValue)}",
                "Open popup for set direct value in TuningFactor");

            this.MyShowViewModel<TuningFactorPopupViewModel>(
                RequestType.Popup,
                new SetTuningFactorPopupParameter(true)
                {
                    Value = this.CurrentOutput,
                    MinValue = this.CurrentOutputMin,
                    MaxValue = this.CurrentOutputMax,
                    SetValue = this.OnChangeOutputValue,
                });
        }

        /// <summary>
        /// Takes a value in the displayed unit and converts it back into the backend setting before
        /// updating the display.
        /// </summary>
        private void OnChangeOutputValue(int value)
        {
            // In operating-current mode the value is already in milliampere and is written
            // unchanged.
            if (this.IsUsingOperatingCurrent)
            {
                this.OperatingCurrentFeature.OperatingCurrent = value;
            }
            else
            {
                // Without a lumen reference the value is in milliampere, or in percent for LED set
                // 2 or when no operating current is set; for example 350 mA at an operating
                // current of 500 gives a tuning factor of 70.
                if (this.ReferenceLumenOutput == 0)
                {
                    this.TuningFactorFeature.TuningFactor = this.IsLEDSet2 || this.OperatingCurrentFeature.OperatingCurrent == 0
                        ? value
                        : (long)Math.Round(value / (float)this.OperatingCurrentFeature.OperatingCurrent * 100.0f);
                }
                else
                {
                    // With a lumen reference the value is in lumen; for example 800 lm against a
                    // reference of 1000 gives a tuning factor of 80.
                    this.TuningFactorFeature.TuningFactor =
                        (long)Math.Round(value / (float)this.TuningFactorFeature.ReferenceLumenOutput * 100.0f);
                }
            }

            // The pulse width is recalculated only when one is already set, and must follow the
            // tuning factor write because CalcPwmPulsWith reads the new factor.
            if (this.TuningFactorFeature.PwmPulsWidth != 0)
            {
                this.TuningFactorFeature.PwmPulsWidth = this.CalcPwmPulsWith();
            }

            if (this.IsNFC3Tag)
            {
                this.TuningFactorFeature.PwmCycle = value / this.NFC3ConstantDictionary["RatedNominalCurrent"].Value.IntMaxValue * this.NFC3ConstantDictionary["NominalPwmCycle"].Value.IntDefaultValue;
            }

            // Assigning CurrentOutput last lets its setter pick the unit from the updated tuning
            // factor and notify the view.
            this.CurrentOutput = value;
        }

        /// <summary>
        /// Scales 5000 by the operating current's share of the physical maximum and by the tuning
        /// factor percentage, floors it at the physical minimum's share, then adds 32768. For
        /// example, current 350, maximum 700, minimum 70 and tuning factor 80 give max(2000, 500) +
        /// 32768 = 34768.
        /// </summary>
        private long CalcPwmPulsWith()
        {
            long pwmWidth = (long)Math.Round(5000 * (this.OperatingCurrentFeature.OperatingCurrent / (double)this.OperatingCurrentFeature.PhysicalMaxLevel) * (this.TuningFactorFeature.TuningFactor / 100.0));
            long minPwmWidth = (long)Math.Round(5000 * (this.OperatingCurrentFeature.PhysicalMinLevel / (double)this.OperatingCurrentFeature.PhysicalMaxLevel));
            return Math.Max(pwmWidth, minPwmWidth) + 32768;
        }

        #endregion Methods

        #region IndicatorViewModel properties

        /// <summary>
        /// Gets the maximum value of the indicator range.
        /// </summary>
        public int MaximumTuningFactorValue
        {
            // In operating-current mode the indicator spans percentages, so its top is fixed at
            // 100.
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    return 100;
                }
                else
                {
                    return (int)this.TuningFactorFeature.MaximumTuningFactor;
                }
            }
        }

        /// <summary>
        /// Gets the minimum value of the indicator range.
        /// </summary>
        public int MinimumTuningFactorValue
        {
            // In operating-current mode the bottom is the minimum current as a truncated
            // percentage of the maximum; for example 70 of 700 gives 10.
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    if (this.IsNFC3Tag)
                    {
                        return (int)(this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMinValue / (float)this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMaxValue * 100.0f);
                    }
                    else
                    {
                        return (int)(this.OperatingCurrentFeature.PhysicalMinLevel / (float)this.OperatingCurrentFeature.PhysicalMaxLevel * 100.0f);
                    }
                }
                else
                {
                    return (int)this.TuningFactorFeature.MinimumTuningFactor;
                }
            }
        }

        /// <summary>
        /// Upper indicator limit in milliampere; outside operating-current mode it converts the
        /// maximum tuning factor through the operating current.
        /// </summary>
        public long MaximumTuningFactorValueInMa
        {
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    return this.IsNFC3Tag ? this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMaxValue : this.OperatingCurrentFeature.PhysicalMaxLevel;
                }
                else
                {
                    return this.GetMilliAmpereValueByTuningFactor((int)this.TuningFactorFeature.MaximumTuningFactor);
                }
            }
        }

        /// <summary>
        /// Lower indicator limit in milliampere, mirroring MaximumTuningFactorValueInMa.
        /// </summary>
        public long MinimumTuningFactorValueInMa
        {
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    return this.IsNFC3Tag ? this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMinValue : this.OperatingCurrentFeature.PhysicalMinLevel;
                }
                else
                {
                    return this.GetMilliAmpereValueByTuningFactor((int)this.TuningFactorFeature.MinimumTuningFactor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the actual tuning factor.
        /// </summary>
        public int TuningFactorValue
        {
            // In operating-current mode the operating current is reported as a rounded percentage
            // of the device maximum, so it lines up with the 100-based indicator range.
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    if (this.IsNFC3Tag)
                    {
                        return (int)Math.Round(this.OperatingCurrentFeature.OperatingCurrent / (float)this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMaxValue * 100.0f);
                    }
                    else
                    {
                        return (int)Math.Round(this.OperatingCurrentFeature.OperatingCurrent / (float)this.OperatingCurrentFeature.PhysicalMaxLevel * 100.0f);
                    }
                }
                else
                {
                    return (int)this.TuningFactorFeature.TuningFactor;
                }
            }

            set
            {
                // Device limits come from the NFC3 constants or the physical levels; they are used
                // only in operating-current mode.
                long minDeviceValue, maxDeviceValue;
                if (this.IsNFC3Tag)
                {
                    minDeviceValue = this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMinValue;
                    maxDeviceValue = this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMaxValue;
                }
                else
                {
                    minDeviceValue = this.OperatingCurrentFeature.PhysicalMinLevel;
                    maxDeviceValue = this.OperatingCurrentFeature.PhysicalMaxLevel;
                }
                if (this.IsUsingOperatingCurrent)
                {
                    // Converts the percentage to milliampere and clamps it to the device limits;
                    // for example 5 percent of 700 gives 35, which is raised to a minimum of 70.
                    long currentValue = (long)Math.Round(value * maxDeviceValue / 100.0f);
                    if (currentValue < minDeviceValue)
                    {
                        currentValue = minDeviceValue;
                    }
                    else if (currentValue > maxDeviceValue)
                    {
                        currentValue = maxDeviceValue;
                    }
                    this.OperatingCurrentFeature.OperatingCurrent = currentValue;
                    this.CurrentOutput = (int)this.OperatingCurrentFeature.OperatingCurrent;
                    this.CurrentOutputUnit = @AppResources.F_MilliAmpere;
                }
                else
                {
                    // Written before CurrentOutput is derived, because GetMilliAmpereValue and
                    // ReferenceLumenOutput read the stored tuning factor.
                    this.TuningFactorFeature.TuningFactor = value;
                    if (this.ReferenceLumenOutput == 0)
                    {
                        this.CurrentOutput = IsLEDSet2 ? (int)this.TuningFactorFeature.TuningFactor : this.GetMilliAmpereValue();
                        this.CurrentOutputUnit = @AppResources.F_MilliAmpere;
                    }
                    else
                    {
                        this.CurrentOutput = this.ReferenceLumenOutput;
                        this.CurrentOutputUnit = @AppResources.F_Lumen;
                    }
                }

                this.RaisePropertyChanged(() => this.TuningFactorValue);
            }
        }

        /// <summary>
        /// Applies the stored tuning factor to the operating current with integer division, for
        /// example 500 * 70 / 100 = 350; with no operating current the factor itself is returned.
        /// </summary>
        private int GetMilliAmpereValue()
        {
            if (this.OperatingCurrentFeature.OperatingCurrent == 0)
            {
                return (int)this.TuningFactorFeature.TuningFactor;
            }
            else
            {
                return (int)(this.OperatingCurrentFeature.OperatingCurrent * this.TuningFactorFeature.TuningFactor / 100L);
            }
        }

        /// <summary>
        /// Same conversion as GetMilliAmpereValue, but for a given factor, used to express the
        /// tuning factor limits in milliampere.
        /// </summary>
        private int GetMilliAmpereValueByTuningFactor(int tuningFactorValue)
        {
            if (this.OperatingCurrentFeature.OperatingCurrent == 0)
            {
                return tuningFactorValue;
            }
            else
            {
                return (int)(this.OperatingCurrentFeature.OperatingCurrent * tuningFactorValue / 100L);
            }
        }

        /// <summary>
        /// Lumen output at the current tuning factor; for example a reference of 1000 and a factor
        /// of 80 give 80000 / 100 = 800. A result of zero selects the milliampere or percent
        /// display in the properties that use it.
        /// </summary>
        public int ReferenceLumenOutput
        {
            get
            {
                return (int)(this.TuningFactorFeature.ReferenceLumenOutput * this.TuningFactorFeature.TuningFactor) / 100;
            }
        }

        /// <summary>
        /// Gets or sets the value of the current output.
        /// </summary>
        public int CurrentOutput
        {
            // Only returns the stored value; the setter carries the side effects.
            get
            {
                return this.currentOutput;
            }

            set
            {
                this.currentOutput = value;

                // The unit and milliampere text are chosen from the current mode, so the backend
                // values must already be updated when this setter runs.
                if (this.IsUsingOperatingCurrent)
                {
                    this.CurrentOutputInMa = string.Empty;
                    this.CurrentOutputUnit = @AppResources.F_MilliAmpere;
                }
                else
                {
                    if (this.ReferenceLumenOutput == 0)
                    {
                        this.CurrentOutputInMa = string.Empty;
                        this.CurrentOutputUnit = IsLEDSet2 ? "%" : @AppResources.F_MilliAmpere;
                    }
                    else
                    {
                        // The lumen display adds the milliampere equivalent as secondary text,
                        // except in LED set 2 mode.
                        this.CurrentOutputInMa = IsLEDSet2 ? string.Empty : this.GetMilliAmpereValue().ToString() + @AppResources.F_MilliAmpere;
                        this.CurrentOutputUnit = @AppResources.F_Lumen;
                    }
                }

                // Recomputes the pulse width from the backend values, but only when a width is
                // already set, matching OnChangeOutputValue.
                if (this.TuningFactorFeature.PwmPulsWidth != 0)
                {
                    this.TuningFactorFeature.PwmPulsWidth = this.CalcPwmPulsWith();
                }

                // The PWM cycle scales the output by the rated nominal current and the nominal
                // cycle; here the division is done in double before truncation.
                if (this.IsNFC3Tag)
                {
                    this.TuningFactorFeature.PwmCycle = (int)(value / (double)this.NFC3ConstantDictionary["RatedNominalCurrent"].Value.IntMaxValue * this.NFC3ConstantDictionary["NominalPwmCycle"].Value.IntDefaultValue);
                }

                // Notifies every property because the ranges, units and values all derive from the
                // state that changed, and CurrentOutputUnit raises no notification of its own.
                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets the minimum value of the slider range.
        /// </summary>
        public long CurrentOutputMin
        {
            // Lower slider limit in the same unit as CurrentOutput, so the popup can validate the
            // entered value directly.
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    return this.IsNFC3Tag ? this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMinValue : this.OperatingCurrentFeature.PhysicalMinLevel;
                }
                else
                {
                    if (this.ReferenceLumenOutput == 0)
                    {
                        return IsLEDSet2 ? (int)this.TuningFactorFeature.MinimumTuningFactor : this.GetMilliAmpereValueByTuningFactor((int)this.TuningFactorFeature.MinimumTuningFactor);
                    }
                    else
                    {
                        // With a lumen reference the minimum percentage is applied to the
                        // reference lumen value; for example 10 percent of 1000 gives 100.
                        return (int)(this.MinimumTuningFactorValue * this.TuningFactorFeature.ReferenceLumenOutput / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the maximum value of the slider range.
        /// </summary>
        public long CurrentOutputMax
        {
            // Upper slider limit, mirroring CurrentOutputMin in each display mode.
            get
            {
                if (this.IsUsingOperatingCurrent)
                {
                    return this.IsNFC3Tag ? this.NFC3ConstantDictionary["OTConfig-2:DefaultOpCurrent"].Value.IntMaxValue : this.OperatingCurrentFeature.PhysicalMaxLevel;
                }
                else
                {
                    if (this.ReferenceLumenOutput == 0)
                    {
                        return IsLEDSet2 ? (int)this.TuningFactorFeature.MaximumTuningFactor : this.GetMilliAmpereValueByTuningFactor((int)this.TuningFactorFeature.MaximumTuningFactor);
                    }
                    else
                    {
                        return (int)(this.MaximumTuningFactorValue * this.TuningFactorFeature.ReferenceLumenOutput / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the current output in conjunction with lumen.
        /// </summary>
        public string CurrentOutputInMa
        {
            // Returns the text last set by the CurrentOutput setter.
            get
            {
                return this.currentOutputInMa;
            }

            set
            {
                this.currentOutputInMa = value;
                this.RaisePropertyChanged(() => this.CurrentOutputInMa);
            }
        }

        /// <summary>
        /// Gets the unit of the <see cref="CurrentOutputInMa"/>.
        /// </summary>
        public string CurrentOutputUnit
        {
            // Plain auto-property without its own change notification; the view sees updates
            // through RaiseAllPropertiesChanged in the CurrentOutput setter.
            get;
            set;
        }

        #endregion IndicatorViewModel properties

        /// <summary>
        /// Carries the value, range and result callback into the tuning factor popup; Value,
        /// MinValue and MaxValue share the unit currently displayed.
        /// </summary>
        public class SetTuningFactorPopupParameter : BaseViewModelParameter
        {
            public SetTuningFactorPopupParameter(bool isModal)
                : base(isModal)
            {
            }

            /// <summary>
            /// Gets or sets the <see cref="Value"/>.
            /// </summary>
            public long Value
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the <see cref="MinValue"/>.
            /// </summary>
            public long MinValue
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the <see cref="MaxValue"/>.
            /// </summary>
            public long MaxValue
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the <see cref="SetValue"/>.
            /// </summary>
            public Action<int> SetValue
            {
                // Called with the value the user confirms; OnSetDirectValue supplies
                // OnChangeOutputValue here.
                get;
                set;
            }
        }
    }
}
