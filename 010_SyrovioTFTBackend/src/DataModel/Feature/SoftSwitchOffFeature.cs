/*
 * Exposes a soft switch-off fade time from GFM-1 as a long and treats the feature as enabled
 * whenever the GFM-1 enable property exists.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class SoftSwitchOffFeature : FeatureImpl, ISoftSwitchOffFeature
    {
        [EcgMapping("GFM-1:SSOMode-Time", isRequired: true)]
        IEcgPropertyValue _fadeTime;

        public long FadeTime
        {
            // The value is narrowed to 32 bits on read, and a negative value on set throws
            // OverflowException.
            get => (uint)_fadeTime.IntValue;
            set => _fadeTime.IntValue = Convert.ToUInt64(value);
        }

        protected override string EnabledPropertyMappingName => "GFM-1:SSOMode-Enable";


        protected override bool IsEnabledAdvanced()
        {
            // A missing enable property also marks Info unavailable, and the property's own value
            // is never read.
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public SoftSwitchOffFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
