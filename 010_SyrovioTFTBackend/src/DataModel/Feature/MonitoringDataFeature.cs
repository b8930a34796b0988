/*
 * Exposes five monitoring data blocks, the MonitoringDataContent of ValData202 to ValData206, as
 * raw programming values with no conversion in either direction. The field names tie each block to
 * a measurement: 202 active energy, 203 apparent energy, 204 load side energy, 205 control gear
 * diagnostics and 206 light source diagnostics. The enabled mapping names only the ValData202
 * block.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class MonitoringDataFeature : FeatureImpl, IMonitoringDataFeature
    {
        [EcgMapping("ValData202-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _activeEnergyPower;

        [EcgMapping("ValData203-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _apparentEnergyPower;

        [EcgMapping("ValData204-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _loadSideEnergyPower;

        [EcgMapping("ValData205-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _controlGearDiagnostics;

        /// <summary>
        /// This mapping is also used by the one-time resettable monitoring field of the lamp
        /// operating time feature.
        /// </summary>
        [EcgMapping("ValData206-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _lightSourceDiagnostics;


        public ProgrammingValue ActiveEnergyPower
        {
            // Getter and setter hand the ProgrammingValue straight through, and no length or
            // format check is made here.
            get => _activeEnergyPower.ProgrammingValue;
            set => _activeEnergyPower.ProgrammingValue = value;
        }

        public ProgrammingValue ApparentEnergyPower
        {
            get => _apparentEnergyPower.ProgrammingValue;
            set => _apparentEnergyPower.ProgrammingValue = value;
        }

        public ProgrammingValue LoadSideEnergyPower
        {
            get => _loadSideEnergyPower.ProgrammingValue;
            set => _loadSideEnergyPower.ProgrammingValue = value;
        }

        public ProgrammingValue ControlGearDiagnostics
        {
            get => _controlGearDiagnostics.ProgrammingValue;
            set => _controlGearDiagnostics.ProgrammingValue = value;
        }

        public ProgrammingValue LightSourceDiagnostics
        {
            get => _lightSourceDiagnostics.ProgrammingValue;
            set => _lightSourceDiagnostics.ProgrammingValue = value;
        }

        /// <summary>
        /// Unlike the field mappings, this name has no ":" property part.
        /// </summary>
        protected override string EnabledPropertyMappingName => "ValData202-0";

        public MonitoringDataFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
