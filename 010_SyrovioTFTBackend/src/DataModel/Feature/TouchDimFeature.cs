/*
 * Exposes a touch-dim configuration as typed properties: levels, fade times and hold times as
 * longs, and switch options as booleans. Each is backed by a field that FeatureImpl rebinds on
 * every configuration change. Most fields try a TDiCorridor-1 key and fall back to the matching
 * TDiCorridor-5 key, while the colour, second-level and second-option fields exist only under
 * TDiCorridor-5. Booleans compare the stored integer with the property's own off value rather than
 * with zero. Enabled is true only when the TDiCorridor-1 enable flag is present and set.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class TouchDimFeature : FeatureImpl, ITouchDimFeature
    {
        [EcgMapping("MainsFrequency", true)]
        private IEcgPropertyValue _frequency;

        /// <summary>
        /// The string third argument selects the params constructor, so the TDiCorridor-5 key is
        /// tried only when the TDiCorridor-1 key is absent.
        /// </summary>
        [EcgMapping("TDiCorridor-1:TDConfig-ShortPushEnable", false, "TDiCorridor-5:TDConfig-ShortPushEnable")]
        private IEcgPropertyValue _switchOnOff;

        [EcgMapping("TDiCorridor-1:TDConfig-DoublPushEnable", false, "TDiCorridor-5:TDConfig-DoublPushEnable")]
        private IEcgPropertyValue _setResetLevel;

        [EcgMapping("TDiCorridor-1:TDConfig-LongPushEnable", false, "TDiCorridor-5:TDConfig-LongPushEnable")]
        private IEcgPropertyValue _dimUpDown;

        [EcgMapping("TDiCorridor-1:TDPowerOnLevel", false, "TDiCorridor-5:TDPowerOnLevel")]
        private IEcgPropertyValue _mainsPowerLevel;

        [EcgMapping("TDiCorridor-1:FadeUpTime", false, "TDiCorridor-5:FadeUpTime")]
        private IEcgPropertyValue _fadeTime1;

        [EcgMapping("TDiCorridor-1:TDSwitchOnLevel", false, "TDiCorridor-5:TDSwitchOnLevel")]
        private IEcgPropertyValue _operativeDaliLevel;

        [EcgMapping("TDiCorridor-1:PSTimeout", false, "TDiCorridor-5:PSTimeout")]
        private IEcgPropertyValue _holdTime2;

        [EcgMapping("TDiCorridor-1:CFFadeTime2", false, "TDiCorridor-5:CFFadeTime2")]
        private IEcgPropertyValue _fadeTime3;

        [EcgMapping("TDiCorridor-1:FadeDownTime", false, "TDiCorridor-5:FadeDownTime")]
        private IEcgPropertyValue _fadeTime4;

        [EcgMapping("", true)]
        private IEcgPropertyValue _standbyDaliLevel;

        [EcgMapping("TDiCorridor-1:TDStandByTime", false, "TDiCorridor-5:TDStandByTime")]
        private IEcgPropertyValue _holdTime5;

        [EcgMapping("TDiCorridor-1:TDConfig-LSEnable", false, "TDiCorridor-5:TDConfig-LSEnable")]
        private IEcgPropertyValue _lsActive;

        [EcgMapping("TDiCorridor-1:TDConfig-PSEnable", false, "TDiCorridor-5:TDConfig-PSEnable")]
        private IEcgPropertyValue _pdActive;

        [EcgMapping("TDiCorridor-1:TDConfig-HolidayEnable", false, "TDiCorridor-5:TDConfig-HolidayEnable")]
        private IEcgPropertyValue _pdHolidayMode;

        [EcgMapping("TDiCorridor-1:TDConfig-AutoDisPSEnable", false, "TDiCorridor-5:TDConfig-AutoDisPSEnable")]
        private IEcgPropertyValue _autoDisablePdActive;

        /// <summary>
        /// These keys have no TDiCorridor-1 counterpart, so a configuration without TDiCorridor-5
        /// binds them to NotFoundEcgProperty.Property.
        /// </summary>
        [EcgMapping("TDiCorridor-5:TD2PowerOnColour")]
        private IEcgPropertyValue _mainsPowerColour;

        [EcgMapping("TDiCorridor-5:TD2SwitchOnColour")]
        private IEcgPropertyValue _switchOnColour;

        [EcgMapping("TDiCorridor-5:TD2PowerOnLevel")]
        private IEcgPropertyValue _mainsPowerLevel2;

        [EcgMapping("TDiCorridor-5:TD2SwitchOnLevel")]
        private IEcgPropertyValue _operativeLevel;

        [EcgMapping("TDiCorridor-5:Config2-ShortPushEnable")]
        private IEcgPropertyValue _switchOnOff2;

        [EcgMapping("TDiCorridor-5:Config2-DoublePushEnable")]
        private IEcgPropertyValue _setResetLevel2;

        [EcgMapping("TDiCorridor-5:Config2-LongPushEnable")]
        private IEcgPropertyValue _dimUpDown2;

        /// <summary>
        /// Like every long property here, the getter narrows through UInt32 and the setter's
        /// Convert.ToUInt64 throws OverflowException for a negative value.
        /// </summary>
        public long Frequency
        {
            get { return (UInt32)_frequency.IntValue; }
            set { _frequency.IntValue = Convert.ToUInt64(value); }
        }

        /// <summary>
        /// Read-only. The value is true whenever it differs from IntOffValue, so with an off value
        /// of 0, both 1 and 2 read as true. The UInt32 cast happens before the comparison.
        /// </summary>
        public bool SwitchOnOff => (UInt32)_switchOnOff.IntValue != _switchOnOff.IntOffValue;

        public bool SetResetLevel => (UInt32)_setResetLevel.IntValue != _setResetLevel.IntOffValue;

        public bool DimUpDown => (UInt32)_dimUpDown.IntValue != _dimUpDown.IntOffValue;

        /// <summary>
        /// Property names differ from their keys. MainsPowerLevel reads TDPowerOnLevel, FadeTime1
        /// reads FadeUpTime, OperativeDaliLevel reads TDSwitchOnLevel, HoldTime2 reads PSTimeout,
        /// FadeTime3 reads CFFadeTime2, FadeTime4 reads FadeDownTime and HoldTime5 reads
        /// TDStandByTime.
        /// </summary>
        public long MainsPowerLevel
        {
            get { return (UInt32)_mainsPowerLevel.IntValue; }
            set { _mainsPowerLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long FadeTime1
        {
            get { return (UInt32)_fadeTime1.IntValue; }
            set { _fadeTime1.IntValue = Convert.ToUInt64(value); }
        }

        public long OperativeDaliLevel
        {
            get { return (UInt32)_operativeDaliLevel.IntValue; }
            set { _operativeDaliLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long HoldTime2
        {
            get { return (UInt32)_holdTime2.IntValue; }
            set { _holdTime2.IntValue = Convert.ToUInt64(value); }
        }

        public long FadeTime3
        {
            get { return (UInt32)_fadeTime3.IntValue; }
            set { _fadeTime3.IntValue = Convert.ToUInt64(value); }
        }

        public long FadeTime4
        {
            get { return (UInt32)_fadeTime4.IntValue; }
            set { _fadeTime4.IntValue = Convert.ToUInt64(value); }
        }

        public long StandbyDaliLevel
        {
            get { return (UInt32)_standbyDaliLevel.IntValue; }
            set { _standbyDaliLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long HoldTime5
        {
            get { return (UInt32)_holdTime5.IntValue; }
            set { _holdTime5.IntValue = Convert.ToUInt64(value); }
        }

        /// <summary>
        /// PdActive reads the PSEnable key and AutoDisablePdActive reads AutoDisPSEnable. All four
        /// flags use the same off-value comparison.
        /// </summary>
        public bool LsActive => (UInt32)_lsActive.IntValue != _lsActive.IntOffValue;

        public bool PdActive => (UInt32)_pdActive.IntValue != _pdActive.IntOffValue;

        public bool PdHolidayMode => (UInt32)_pdHolidayMode.IntValue != _pdHolidayMode.IntOffValue;

        public bool AutoDisablePdActive => (UInt32)_autoDisablePdActive.IntValue != _autoDisablePdActive.IntOffValue;

        /// <summary>
        /// MainsPowerColour and MainsPowerLevel2 read the TD2PowerOn keys, while SwitchOnColour and
        /// OperativeLevel read the TD2SwitchOn keys.
        /// </summary>
        public long MainsPowerColour
        {
            get { return (UInt32)_mainsPowerColour.IntValue; }
            set { _mainsPowerColour.IntValue = Convert.ToUInt64(value); }
        }

        public long SwitchOnColour
        {
            get { return (UInt32)_switchOnColour.IntValue; }
            set { _switchOnColour.IntValue = Convert.ToUInt64(value); }
        }

        public long MainsPowerLevel2
        {
            get { return (UInt32)_mainsPowerLevel2.IntValue; }
            set { _mainsPowerLevel2.IntValue = Convert.ToUInt64(value); }
        }

        public long OperativeLevel
        {
            get { return (UInt32)_operativeLevel.IntValue; }
            set { _operativeLevel.IntValue = Convert.ToUInt64(value); }
        }

        /// <summary>
        /// These are the Config2 push options, evaluated the same way as SwitchOnOff, SetResetLevel
        /// and DimUpDown.
        /// </summary>
        public bool SwitchOnOff2 => (UInt32)_switchOnOff2.IntValue != _switchOnOff2.IntOffValue;

        public bool SetResetLevel2 => (UInt32)_setResetLevel2.IntValue != _setResetLevel2.IntOffValue;

        public bool DimUpDown2 => (UInt32)_dimUpDown2.IntValue != _dimUpDown2.IntOffValue;

        /// <summary>
        /// Only the TDiCorridor-1 key is named here, unlike the field mappings that fall back to
        /// TDiCorridor-5.
        /// </summary>
        protected override string EnabledPropertyMappingName => "TDiCorridor-1:TDConfig-TDCFEnable";
        /// <summary>
        /// Runs only when the flag is missing or true. When it is missing, reading Enabled also
        /// clears Info.IsAvailable, which stays false until the next binding pass resets it to
        /// true.
        /// </summary>
        protected override bool IsEnabledAdvanced()
        {
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public TouchDimFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
        }
    }
}
