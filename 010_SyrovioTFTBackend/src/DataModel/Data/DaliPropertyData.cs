/*
 * Exposes a device's DALI settings as long properties over configuration values: levels, fade
 * values, operating mode, dimming curve and address. FeatureImpl binds each tagged field by
 * reflection whenever a ConfigurationChangedEvent arrives, so every property dereferences a null
 * field until that first event. Getters narrow the stored integer through UInt32, and setters
 * widen it through Convert.ToUInt64. Availability is computed separately from the interface types
 * of the current configuration.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using Syrovio.TFTBackend.DataModel.Helper;
using System;
using System.Linq;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DaliPropertyData : FeatureImpl, Contracts.IDaliPropertyData
    {
        /// <summary>
        /// Each key is looked up exactly as written, with no alternative names. A key missing from
        /// the configuration binds the field to NotFoundEcgProperty.Property instead of leaving it
        /// null.
        /// </summary>
        [EcgMapping("PowerOnLevel")]
        private IEcgPropertyValue _powerOnLevel;

        [EcgMapping("SystemFailureLevel")]
        private IEcgPropertyValue _systemFailureLevel;

        [EcgMapping("MinLevel")]
        private IEcgPropertyValue _minLevel;

        [EcgMapping("MaxLevel")]
        private IEcgPropertyValue _maxLevel;

        [EcgMapping("FadeRate")]
        private IEcgPropertyValue _fadeRate;

        [EcgMapping("FadeTime")]
        private IEcgPropertyValue _fadeTime;

        [EcgMapping("ExtendedFadeTimeBase")]
        private IEcgPropertyValue _extendedFadeTimeBase;

        [EcgMapping("ExtendedFadeTimeMultiplier")]
        private IEcgPropertyValue _extendedFadeTimeMultiplier;

        [EcgMapping("OperatingMode")]
        private IEcgPropertyValue _operatingMode;

        [EcgMapping("DimmingCurve")]
        private IEcgPropertyValue _dimmingCurve;

        [EcgMapping("FastFadeTime")]
        private IEcgPropertyValue _fastFadeTime;

        [EcgMapping("Address")]
        private IEcgPropertyValue _address;

        /// <summary>
        /// Every property below follows the same pattern. The UInt32 cast keeps reads in the 0 to
        /// 4294967295 range. A negative value makes Convert.ToUInt64 throw OverflowException before
        /// anything is stored.
        /// </summary>
        public long PowerOnLevel
        {
            get { return (UInt32)_powerOnLevel.IntValue; }
            set { _powerOnLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long SystemFailureLevel
        {
            get { return (UInt32)_systemFailureLevel.IntValue; }
            set { _systemFailureLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long MinLevel
        {
            get { return (UInt32)_minLevel.IntValue; }
            set { _minLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long MaxLevel
        {
            get { return (UInt32)_maxLevel.IntValue; }
            set { _maxLevel.IntValue = Convert.ToUInt64(value); }
        }

        public long FadeRate
        {
            get { return (UInt32)_fadeRate.IntValue; }
            set { _fadeRate.IntValue = Convert.ToUInt64(value); }
        }

        public long FadeTime
        {
            get { return (UInt32)_fadeTime.IntValue; }
            set { _fadeTime.IntValue = Convert.ToUInt64(value); }
        }

        public long ExtendedFadeTimeBase
        {
            get { return (UInt32)_extendedFadeTimeBase.IntValue; }
            set { _extendedFadeTimeBase.IntValue = Convert.ToUInt64(value); }
        }

        public long ExtendedFadeTimeMultiplier
        {
            get { return (UInt32)_extendedFadeTimeMultiplier.IntValue; }
            set { _extendedFadeTimeMultiplier.IntValue = Convert.ToUInt64(value); }
        }

        public long OperatingMode
        {
            get { return (UInt32)_operatingMode.IntValue; }
            set { _operatingMode.IntValue = Convert.ToUInt64(value); }
        }

        public long DimmingCurve
        {
            get { return (UInt32)_dimmingCurve.IntValue; }
            set { _dimmingCurve.IntValue = Convert.ToUInt64(value); }
        }

        public long FastFadeTime
        {
            get { return (UInt32)_fastFadeTime.IntValue; }
            set { _fastFadeTime.IntValue = Convert.ToUInt64(value); }
        }

        public long Address
        {
            get { return (UInt32)_address.IntValue; }
            set { _address.IntValue = Convert.ToUInt64(value); }
        }

        /// <summary>
        /// This only forwards to FeatureImpl, which subscribes this instance to configuration
        /// events. No field is bound until the first ConfigurationChangedEvent.
        /// </summary>
        public DaliPropertyData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
        }

        /// <summary>
        /// This is evaluated on each read against whatever configuration is current, not at binding
        /// time. It is separate from Info.IsAvailable and plays no part in Enabled.
        /// </summary>
        public bool IsAvailable => _theConfigurationService.GetCurrentConfiguration().InterfaceTypes.Contains("DALI2");
    }
}
