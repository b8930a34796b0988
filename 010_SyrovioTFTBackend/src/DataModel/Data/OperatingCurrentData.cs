/*
 * Exposes a driver's operating current as a long backed by one mapped device property. The
 * physical level range is taken from that property's own minimum and maximum. Reads keep the low
 * 32 bits, writes go through Convert.ToUInt64, and the feature counts as enabled only while the
 * current reads nonzero.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class OperatingCurrentData : FeatureImpl, IOperatingCurrentData
    {
        /// <summary>
        /// OTConfig-2 is named first, and four more names follow, among them NFC3:Current.
        /// </summary>
        [EcgMapping("OTConfig-2:DefaultOpCurrent", false, new string[] { "PwmConfig-0:DefaultOpCurrent", "OTConfig-3:DefaultOpCurrent", "NFC3:Current", "OTConfig-1:DefaultOpCurrent"})]
        private IEcgPropertyValue _operatingCurrent;

        public long OperatingCurrent { 
            get { return (uint)_operatingCurrent.IntValue; } 
            set { _operatingCurrent.IntValue = System.Convert.ToUInt64(value); }
        }

        public long PhysicalMinLevel { 
            get { return GetPhysicalMinLevel(); } 
        }

        public long PhysicalMaxLevel { 
            get { return GetPhysicalMaxLevel(); } 
        }

        /// <summary>
        /// A plain flag; neither range getter reads it.
        /// </summary>
        public bool IsPMLFixed { get; set; }
        

        /// <summary>
        /// The range comes from the property's limits, not from any stored setting, and passes
        /// through the same uint cast as the value.
        /// </summary>
        private long GetPhysicalMinLevel()
        {
            return (uint)_operatingCurrent.IntMinValue;
        }
        private long GetPhysicalMaxLevel()
        {
            return (uint)_operatingCurrent.IntMaxValue;
        }

        /// <summary>
        /// A current of 0 disables the feature. Because of the uint cast, a stored 0x1_0000_0000
        /// also reads as 0 and counts as disabled.
        /// </summary>
        protected override bool IsEnabledAdvanced()
        {
            if (OperatingCurrent == 0)
            {
                return false;
            }

            return true;
        }

		public OperatingCurrentData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {

        }
	}
}
