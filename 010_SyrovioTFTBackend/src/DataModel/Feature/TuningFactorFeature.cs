/*
 * Exposes tuning-factor limits and value, reference lumen output, PWM pulse width and cycle, and
 * the operating-current mode as typed properties over values bound by FeatureImpl. Factor fields
 * fall back from TF-0 keys to PwmConfig-0 keys. CalcPwmValue turns an operating current into PWM
 * values using the current TuningFactor. IsEnabledAdvanced reports the feature as off when the
 * factor is zero or its range is empty.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class TuningFactorFeature : FeatureImpl, ITuningFactorFeature
    {
        [EcgMapping("TF-0:MaximumTuningFactor", false, "PwmConfig-0:MaximumTuningFactor")]
        private IEcgPropertyValue _maximumTuningFactorProperty;

        [EcgMapping("TF-0:MinimumTuningFactor", false, "PwmConfig-0:MinimumTuningFactor")]
        private IEcgPropertyValue _minimumTuningFactorProperty;

        /// <summary>
        /// Only the tuning factor is permission-relevant, so it is the only field here that can add
        /// to PermissionIndexes.
        /// </summary>
        [EcgMapping("TF-0:TuningFactor", true, "PwmConfig-0:TuningFactor")]
        private IEcgPropertyValue _tuningFactorProperty;

        [EcgMapping("TF-0:ReferenceLumenOutput")]
        private IEcgPropertyValue _referenceLumenOutputProperty;

        [EcgMapping("PwmOut-0:PwmPulsWidth")]
        private IEcgPropertyValue _pwmPulsWidth;

        [EcgMapping("NFC3:PWM-Cycle")]
        private IEcgPropertyValue _pwmCycle;

        /// <summary>
        /// Keys are tried in order: OTConfig-2, PwmConfig-0, OTConfig-3, then OTConfig-1. The first
        /// key present binds.
        /// </summary>
        [EcgMapping("OTConfig-2:ModeSetting-EnableLEDset2Interface", false, "PwmConfig-0:EnableLEDset", "OTConfig-3:ModeSetting-EnableLEDset2Interface", "OTConfig-1:ModeSetting-EnableLEDset2Interface")]
        private IEcgPropertyValue _operatingCurrentMode;

        public long MaximumTuningFactor
        {
            get { return (UInt32)_maximumTuningFactorProperty.IntValue; }
            set { _maximumTuningFactorProperty.IntValue = Convert.ToUInt64(value); }
        }

        public long MinimumTuningFactor
        {
            get { return (UInt32)_minimumTuningFactorProperty.IntValue; }
            set { _minimumTuningFactorProperty.IntValue = Convert.ToUInt64(value); }
        }

        public long TuningFactor
        {
            get { return (UInt32)_tuningFactorProperty.IntValue; }
            set { _tuningFactorProperty.IntValue = Convert.ToUInt64(value); }
        }

        public long ReferenceLumenOutput
        {
            get { return (UInt32)_referenceLumenOutputProperty.IntValue; }
            set { _referenceLumenOutputProperty.IntValue = Convert.ToUInt64(value); }
        }

        public long PwmPulsWidth
        {
            get { return (UInt32)_pwmPulsWidth.IntValue; }
            set { _pwmPulsWidth.IntValue = Convert.ToUInt64(value); }
        }

        public long PwmCycle
        {
            get { return (UInt32)_pwmCycle.IntValue; }
            set { _pwmCycle.IntValue = Convert.ToUInt64(value); }
        }

        public OperatingCurrentMode OperatingCurrentMode
        {
            get { return (OperatingCurrentMode)_operatingCurrentMode.IntValue; }
            set { _operatingCurrentMode.IntValue = Convert.ToUInt64(value); }
        }

        /// <summary>
        /// Sets the PWM output for an operating current: a pulse width in the ECG's scale (5000 is the maximum
        /// current at 100 % tuning factor, never below the minimum current, marked valid with bit 15) when a pulse
        /// width is used, and the PWM cycle as the current's share of the maximum current of the nominal cycle.
        /// </summary>
        public void CalcPwmValue(long operatingCurrent, long minimumOperatingCurrent, long maximumOperatingCurrent, ulong nominalPwmCycle)
        {
            // With a non-positive maximum, nothing is written: neither the pulse width nor the
            // cycle.
            if (maximumOperatingCurrent <= 0)
                return;
            // The width is recomputed only when the bound value is already nonzero, whereas the
            // cycle is always written.
            if (PwmPulsWidth != 0)
            {
                // For example, a current of 350 with a maximum of 700 at TuningFactor 80 gives
                // 5000 × 0.5 × 0.8 = 2000. A minimum of 100 gives round(714.29) = 714, so 2000 is
                // kept and 34768 is stored.
                long pwmWidth = (long)Math.Round(5000 * (operatingCurrent / (double)maximumOperatingCurrent) * (TuningFactor / 100.0));
                long minPwmWidth = (long)Math.Round(5000 * (minimumOperatingCurrent / (double)maximumOperatingCurrent));
                PwmPulsWidth = Math.Max(pwmWidth, minPwmWidth) + 32768;
            }
            // The result is truncated, not rounded: 350 of 700 with a nominal cycle of 1001 gives
            // 500.5, which is stored as 500. A negative current makes the setter's
            // Convert.ToUInt64 throw.
            PwmCycle = (long)(operatingCurrent / (double)maximumOperatingCurrent * nominalPwmCycle);
        }

        protected override string EnabledPropertyMappingName => "TF-0:Enable";

        /// <summary>
        /// When TF-0:Enable is absent, these checks alone decide Enabled. For example, a factor of
        /// 0, or minimum and maximum both 100, reports the feature as disabled.
        /// </summary>
        protected override bool IsEnabledAdvanced()
        {
            if (TuningFactor == 0 || MaximumTuningFactor == MinimumTuningFactor)
            {
                return false;
            }
            return true;
        }

        public TuningFactorFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
        }
    }
}
