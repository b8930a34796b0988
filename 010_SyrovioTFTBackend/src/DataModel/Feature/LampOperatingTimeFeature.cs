/*
 * Exposes a lamp operation counter as a long and a monitoring data block as a raw programming
 * value. The counter may come from either of two mappings, and the enabled check uses that same
 * pair of names, so the feature counts as enabled when the counter itself is present. A missing
 * counter also sets Info.IsAvailable to false.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class LampOperatingTimeFeature : FeatureImpl, ILampOperatingTimeFeature
    {
        [EcgMapping("Info-0:LampOperationCounter", isRequired: true, alternativePropertyMapNames: new string[] { "NFC3:OpsTime" })]
        IEcgPropertyValue _lampOperationCounter;

        /// <summary>
        /// This is the same mapping name as the light source diagnostics field of the monitoring
        /// data feature.
        /// </summary>
        [EcgMapping("ValData206-0:MonitoringDataContent", isRequired: true)]
        IEcgPropertyValue _OneTimeResettableMonitoring;

        public long LampOperationCounter
        {
            // The value is narrowed to 32 bits on read, as in the other features, and a negative
            // value on set throws OverflowException.
            get => (uint)_lampOperationCounter.IntValue;
            set => _lampOperationCounter.IntValue = Convert.ToUInt64(value);
        }

        public TFTBackend.ConfigurationService.DataModel.ProgrammingValue OneTimeResettableMonitoring
        {
            get => _OneTimeResettableMonitoring.ProgrammingValue;
            set => _OneTimeResettableMonitoring.ProgrammingValue = value;
        }

        protected override string EnabledPropertyMappingName => "Info-0:LampOperationCounter";

        protected override string AlternativeEnabledPropertyMappingName => "NFC3:OpsTime";

        protected override bool IsEnabledAdvanced()
        {
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public LampOperatingTimeFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
