/*
 * Exposes an operating current as a long, together with its minimum and maximum, and an operating
 * current mode as an enum. Both fields list fallback mappings for other configuration blocks, and
 * the class sets no enabled mapping or availability check of its own.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class OperatingCurrentFeature : FeatureImpl, IOperatingCurrentFeature
    {
        [EcgMapping("OTConfig-2:DefaultOpCurrent", isRequired: true, alternativePropertyMapNames: new string[] { "PwmConfig-0:DefaultOpCurrent", "OTConfig-3:DefaultOpCurrent", "NFC3:Current", "OTConfig-1:DefaultOpCurrent" })]
        IEcgPropertyValue _operatingCurrentProperty;

        /// <summary>
        /// The mode lists only PwmConfig-0 and OTConfig-3 as alternatives, with none for NFC3 or
        /// OTConfig-1.
        /// </summary>
        [EcgMapping("OTConfig-2:ModeSetting-EnableLEDset2Interface", isRequired: true, alternativePropertyMapNames: new string[] { "PwmConfig-0:EnableLEDset", "OTConfig-3:ModeSetting-EnableLEDset2Interface" })]
        IEcgPropertyValue _operatingCurrentMode;

        public long OperatingCurrent
        {
            get => (uint)_operatingCurrentProperty.IntValue;
            set => _operatingCurrentProperty.IntValue = Convert.ToUInt64(value);
        }
        /// <summary>
        /// The minimum and maximum come from the same property as the current and are narrowed to
        /// 32 bits the same way.
        /// </summary>
        public long PhysicalMinLevel => (uint)_operatingCurrentProperty.IntMinValue;
        public long PhysicalMaxLevel => (uint)_operatingCurrentProperty.IntMaxValue;
        public OperatingCurrentMode OperatingCurrentMode
        {
            // Any stored number casts to the enum, even one the enum does not define; setting goes
            // through the enum's underlying value.
            get => (OperatingCurrentMode)_operatingCurrentMode.IntValue;
            set => _operatingCurrentMode.IntValue = Convert.ToUInt64(value);
        }

        public OperatingCurrentFeature(IMvxMessenger messenger, IConfigurationService configurationService)
            : base(messenger, configurationService)
        {
        }
    }
}
