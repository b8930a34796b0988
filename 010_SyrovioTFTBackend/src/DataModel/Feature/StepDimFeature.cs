/*
 * Exposes seven step dimming settings from SD-1 as long properties: input status, level, start and
 * end fade time, hold time, nominal level and startup fade time. Every getter narrows the stored
 * number to 32 bits and every setter converts it back with Convert.ToUInt64, so values round-trip
 * only within 0 to 4294967295. Whether the feature is enabled depends on the separate SD-1 enable
 * mapping.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class StepDimFeature : FeatureImpl, IStepDimFeature
    {
        [EcgMapping("SD-1:Status-SDInput", isRequired: true)]
        IEcgPropertyValue _sdInputStatus;

        [EcgMapping("SD-1:SDLevel", isRequired: true)]
        IEcgPropertyValue _sdLevel;

        [EcgMapping("SD-1:StartFadeTime", isRequired: true)]
        IEcgPropertyValue _startFadeTime;

        [EcgMapping("SD-1:EndFadeTime", isRequired: true)]
        IEcgPropertyValue _endFadeTime;

        [EcgMapping("SD-1:HoldTime", isRequired: true)]
        IEcgPropertyValue _holdTime;

        /// <summary>
        /// The mapping string spells the name "Nominallevel" with a lower-case l, unlike the
        /// NominalLevel property.
        /// </summary>
        [EcgMapping("SD-1:Nominallevel", isRequired: true)]
        IEcgPropertyValue _nominalLevel;

        [EcgMapping("SD-1:StartupFadeTime", isRequired: true)]
        IEcgPropertyValue _startupFadeTime;


        public long SdInputStatus
        {
            // For example, a stored 4294967296 reads as 0, and writing -5 throws OverflowException
            // instead of storing a wrapped value.
            get => (uint)_sdInputStatus.IntValue;
            set => _sdInputStatus.IntValue = Convert.ToUInt64(value);
        }

        public long SdLevel
        {
            get => (uint)_sdLevel.IntValue;
            set => _sdLevel.IntValue = Convert.ToUInt64(value);
        }

        public long StartFadeTime
        {
            get => (uint)_startFadeTime.IntValue;
            set => _startFadeTime.IntValue = Convert.ToUInt64(value);
        }

        public long EndFadeTime
        {
            get => (uint)_endFadeTime.IntValue;
            set => _endFadeTime.IntValue = Convert.ToUInt64(value);
        }

        public long HoldTime
        {
            get => (uint)_holdTime.IntValue;
            set => _holdTime.IntValue = Convert.ToUInt64(value);
        }

        public long NominalLevel
        {
            get => (uint)_nominalLevel.IntValue;
            set => _nominalLevel.IntValue = Convert.ToUInt64(value);
        }

        public long StartupFadeTime
        {
            get => (uint)_startupFadeTime.IntValue;
            set => _startupFadeTime.IntValue = Convert.ToUInt64(value);
        }

        /// <summary>
        /// There is no IsEnabledAdvanced override, so unlike the soft switch-off feature, a missing
        /// enable property does not set Info.IsAvailable here.
        /// </summary>
        protected override string EnabledPropertyMappingName => "SD-1:Control-SDEnable";


        /// <summary>
        /// The constructor passes the messenger and configuration service to the base unchanged and
        /// adds no setup of its own.
        /// </summary>
        public StepDimFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
