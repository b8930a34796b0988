/*
 * Binds the power-on delay settings to two device properties, named in EcgMapping attributes, and
 * to the base class's enable property. The getters cast the property's integer value to uint and
 * then widen it to long. The setters convert back with Convert.ToUInt64. Availability depends only
 * on whether the enable property was found.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    /// <summary>
    /// Power-on delay: after switching on, the driver holds HoldOnLevel for HoldOnTime.
    /// </summary>
    public class PowerOnDelayFeature : FeatureImpl, IPowerOnDelayFeature
    {
        /// <summary>
        /// This class never assigns the field; it is filled through this mapping name.
        /// </summary>
        [EcgMapping("PowerOnDelay-0:HoldOnLevel", isRequired: true)]
        IEcgPropertyValue _holdOnLevel;

        [EcgMapping("PowerOnDelay-0:HoldOnTime", isRequired: true)]
        IEcgPropertyValue _holdOnTime;

        public long PowerOnEnabled
        {
            // Reports the base class's Enabled flag as 1 or 0.
            get => Enabled ? 1 : 0;
            set
            {
                // Without a mapped enable property the write is dropped. Any non-zero value
                // enables.
                if (_enabledProperty != null)
                    _enabledProperty.BoolValue = value != 0;
            }
        }

        public long HoldOnLevel
        {
            // The cast to uint keeps only the low 32 bits, so the returned long is never negative.
            get => (uint)_holdOnLevel.IntValue;
            // Convert.ToUInt64 throws OverflowException for a negative value.
            set => _holdOnLevel.IntValue = Convert.ToUInt64(value);
        }

        public long HoldOnLevelMin => (uint)_holdOnLevel.IntMinValue;

        public long HoldOnLevelMax => (uint)_holdOnLevel.IntMaxValue;

        public long HoldOnTime
        {
            get => (uint)_holdOnTime.IntValue;
            set => _holdOnTime.IntValue = Convert.ToUInt64(value);
        }

        public long HoldOnTimeMin => (uint)_holdOnTime.IntMinValue;

        public long HoldOnTimeMax => (uint)_holdOnTime.IntMaxValue;

        protected override string EnabledPropertyMappingName => "PowerOnDelay-0:Enable";

        /// <summary>
        /// Marks the feature unavailable when no enable property was mapped. Otherwise it returns
        /// true, whatever the enable state is.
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

        public PowerOnDelayFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
