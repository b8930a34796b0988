/*
 * Exposes thermal protection settings from ThermProt-2: a mode enum read from the
 * temperature-measure enable property, start and end derating resistance, a shut-off resistance
 * and a final power reduction level. The shut-off resistance is offered twice, as a raw number and
 * as a flag that is true whenever it differs from the property's off value. The feature counts as
 * enabled whenever a separate TPM enable property exists.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class ThermalProtectionFeature : FeatureImpl, IThermalProtectionFeature
    {
        [EcgMapping("ThermProt-2:Command-TempMeasureEnable", isRequired: true)]
        IEcgPropertyValue _temperatureMeasureEnable;

        [EcgMapping("ThermProt-2:StartDeratingResistance", isRequired: true)]
        IEcgPropertyValue _startDeratingResistance;

        [EcgMapping("ThermProt-2:EndDeratingResistance", isRequired: true)]
        IEcgPropertyValue _endDeratingResistance;

        [EcgMapping("ThermProt-2:ShutOffResistance", isRequired: true)]
        IEcgPropertyValue _shutOffResistance;

        [EcgMapping("ThermProt-2:FinalPowerReductionLevel", isRequired: true)]
        IEcgPropertyValue _finalPowerReductionLevel;

        public ThermalProtectionMode ThermalProtectionMode
        {
            // The mode comes from the temperature-measure command, not from the TPM enable
            // mapping, and undefined numbers still cast to the enum.
            get => (ThermalProtectionMode)_temperatureMeasureEnable.IntValue;
            set => _temperatureMeasureEnable.IntValue = Convert.ToUInt64(value);
        }

        public long StartDeratingResistance
        {
            get => (uint)_startDeratingResistance.IntValue;
            set => _startDeratingResistance.IntValue = Convert.ToUInt64(value);
        }

        public long EndDeratingResistance
        {
            get => (uint)_endDeratingResistance.IntValue;
            set => _endDeratingResistance.IntValue = Convert.ToUInt64(value);
        }

        public long ShutOffValue
        {
            get => (uint)_shutOffResistance.IntValue;
            set => _shutOffResistance.IntValue = Convert.ToUInt64(value);
        }

        public bool ShutOff
        {
            // This compares the 32-bit narrowed value with IntOffValue. There is no setter, so to
            // clear the flag, set ShutOffValue to the off value.
            get => (uint)_shutOffResistance.IntValue != _shutOffResistance.IntOffValue;
        }

        public long FinalPowerReductionLevel
        {
            get => (uint)_finalPowerReductionLevel.IntValue;
            set => _finalPowerReductionLevel.IntValue = Convert.ToUInt64(value);
        }

        protected override string EnabledPropertyMappingName => "ThermProt-2:Command-TPMEnable";

        protected override bool IsEnabledAdvanced()
        {
            // A missing enable property also marks Info unavailable, and an existing one counts as
            // enabled whatever its value.
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public ThermalProtectionFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
