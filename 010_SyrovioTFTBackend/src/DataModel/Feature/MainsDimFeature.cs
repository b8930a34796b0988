/*
 * Exposes five numeric settings from the MD-0 mappings (mains voltage, start and stop voltage,
 * start and stop level) as long properties over device property values. Each getter narrows the
 * stored number to 32 bits and each setter widens it back to ulong. Whether the feature is enabled
 * is tied to a separate MD-0 enable mapping.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class MainsDimFeature : FeatureImpl, IMainsDimFeature
    {
        /// <summary>
        /// The fields are never assigned in this class, and every property below needs them set
        /// before use.
        /// </summary>
        [EcgMapping("MD-0:MainsVoltage", isRequired: true)]
        IEcgPropertyValue _mainsVoltage;

        [EcgMapping("MD-0:StartVoltage", isRequired: true)]
        IEcgPropertyValue _startVoltage;

        [EcgMapping("MD-0:StartLevel", isRequired: true)]
        IEcgPropertyValue _startLevel;

        [EcgMapping("MD-0:StopVoltage", isRequired: true)]
        IEcgPropertyValue _stopVoltage;

        [EcgMapping("MD-0:StopLevel", isRequired: true)]
        IEcgPropertyValue _stopLevel;

        public long MainsVoltage
        {
            // For example, a stored 0x100000005 reads as 5, and setting -1 throws
            // OverflowException from Convert.ToUInt64.
            get => (uint)_mainsVoltage.IntValue;
            set => _mainsVoltage.IntValue = Convert.ToUInt64(value);
        }

        public long StartVoltage
        {
            get => (uint)_startVoltage.IntValue;
            set => _startVoltage.IntValue = Convert.ToUInt64(value);
        }

        public long StartLevel
        {
            get => (uint)_startLevel.IntValue;
            set => _startLevel.IntValue = Convert.ToUInt64(value);
        }

        public long StopVoltage
        {
            get => (uint)_stopVoltage.IntValue;
            set => _stopVoltage.IntValue = Convert.ToUInt64(value);
        }

        public long StopLevel
        {
            get => (uint)_stopLevel.IntValue;
            set => _stopLevel.IntValue = Convert.ToUInt64(value);
        }

        /// <summary>
        /// The enable mapping is not one of the field mappings, and this class adds no
        /// IsEnabledAdvanced check.
        /// </summary>
        protected override string EnabledPropertyMappingName => "MD-0:Control-MDEnable";


        public MainsDimFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
