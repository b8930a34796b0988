/*
 * Exposes one end-of-life time value of the device as a long, and decides whether the feature is
 * enabled by whether an enable property was found, not by that property's value.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class EndOfLifeFeature : FeatureImpl, IEndOfLifeFeature
    {
        [EcgMapping("EOL-0:EOLTime", isRequired: true)]
        IEcgPropertyValue _endOfLifeTime;

        public long EndOfLifeTime
        {
            // The uint cast keeps only the low 32 bits in an unchecked context, so reads fall in 0
            // to 4294967295; on set, a negative value makes Convert.ToUInt64 throw
            // OverflowException.
            get => (uint)_endOfLifeTime.IntValue;
            set => _endOfLifeTime.IntValue = Convert.ToUInt64(value);
        }

        protected override string EnabledPropertyMappingName => "EOL-0:Command-EOLEnable";

        protected override bool IsEnabledAdvanced()
        {
            // Without an enable property, the feature is also marked unavailable on Info; with
            // one, it counts as enabled whatever that property holds.
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public EndOfLifeFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
