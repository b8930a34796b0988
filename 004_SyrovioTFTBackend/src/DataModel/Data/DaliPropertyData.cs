/*
 * Exposes a fixed set of DALI ballast settings as integer properties. Each private field carries
 * an EcgMapping name, and when the base class handles a configuration change it uses reflection to
 * set that field to the configuration property of that name, or to a shared not-found placeholder.
 * Every public property then reads or writes the IntValue of its bound field, so the accessors
 * only work once that first configuration change has run. Availability is judged separately, from
 * the interface types of the current configuration.
 */
using MvvmCross.Plugins.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System.Linq;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DaliPropertyData : FeatureImpl, IDaliPropertyData
    {

        /// <summary>
        /// The mapping name must match a key in the configuration's property dictionary exactly;
        /// the base class finds the field by this attribute, not by the field's own name.
        /// </summary>
        [EcgMapping("PowerOnLevel", false)]
        private IEcgPropertyValue _powerOnLevel;

        [EcgMapping("SystemFailureLevel", false)]
        private IEcgPropertyValue _systemFailureLevel;

        [EcgMapping("MinLevel", false)]
        private IEcgPropertyValue _minLevel;

        [EcgMapping("MaxLevel", false)]
        private IEcgPropertyValue _maxLevel;

        [EcgMapping("FadeRate", false)]
        private IEcgPropertyValue _fadeRate;

        [EcgMapping("FadeTime", false)]
        private IEcgPropertyValue _fadeTime;

        [EcgMapping("ExtendedFadeTimeBase", false)]
        private IEcgPropertyValue _extendedFadeTimeBase;

        [EcgMapping("ExtendedFadeTimeMultiplier", false)]
        private IEcgPropertyValue _extendedFadeTimeMultiplier;

        [EcgMapping("OperatingMode", false)]
        private IEcgPropertyValue _operatingMode;

        [EcgMapping("DimmingCurve", false)]
        private IEcgPropertyValue _dimmingCurve;

        [EcgMapping("FastFadeTime", false)]
        private IEcgPropertyValue _fastFadeTime;

        [EcgMapping("Address", false)]
        private IEcgPropertyValue _address;

        /// <summary>
        /// Each getter and setter forwards to IntValue with no range check; until the fields are
        /// bound the backing field is null, and any access throws NullReferenceException.
        /// </summary>
        public int PowerOnLevel { get { return _powerOnLevel.IntValue; }
            set { _powerOnLevel.IntValue = value; } }
        public int SystemFailureLevel { get { return _systemFailureLevel.IntValue; }
            set { _systemFailureLevel.IntValue = value; } }
        public int MinLevel { get { return _minLevel.IntValue; }
            set { _minLevel.IntValue = value; } }
        public int MaxLevel { get { return _maxLevel.IntValue; }
            set { _maxLevel.IntValue = value; } }
        public int FadeRate { get { return _fadeRate.IntValue; }
            set { _fadeRate.IntValue = value; } }
        public int FadeTime { get { return _fadeTime.IntValue; }
            set { _fadeTime.IntValue = value; } }
        public int ExtendedFadeTimeBase { get { return _extendedFadeTimeBase.IntValue; }
            set { _extendedFadeTimeBase.IntValue = value; } }
        public int ExtendedFadeTimeMultiplier { get { return _extendedFadeTimeMultiplier.IntValue; }
            set { _extendedFadeTimeMultiplier.IntValue = value; } }
        public int OperatingMode { get { return _operatingMode.IntValue; }
            set { _operatingMode.IntValue = value; } }
        public int DimmingCurve { get { return _dimmingCurve.IntValue; }
            set { _dimmingCurve.IntValue = value; } }
        public int FastFadeTime { get { return _fastFadeTime.IntValue; }
            set { _fastFadeTime.IntValue = value; } }
        public int Address { get { return _address.IntValue; }
            set { _address.IntValue = value; } }

        public DaliPropertyData(IMvxMessenger messenger, IConfigurationService configurationService) :
            base(messenger, configurationService) { }

        /// <summary>
        /// True only when the current configuration lists "DALI2" among its interface types; the
        /// check runs on every read, so it follows configuration switches without waiting for field
        /// mapping.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return _theConfigurationService.GetCurrentConfiguration().InterfaceTypes.Contains("DALI2");
            }
        }
    }
}
