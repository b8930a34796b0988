using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class LuminaireInfoFeature : FeatureImpl, ILuminaireInfoFeature
    {
        [EcgMapping("Bank1:ContentFormatVersion", isRequired: true)]
        IEcgPropertyValue _contentFormatVersion;

        [EcgMapping("Bank1:OEMGTIN", isRequired: true)]
        IEcgPropertyValue _oemGTIN;

        [EcgMapping("Bank1:OEMIdentification", isRequired: true)]
        IEcgPropertyValue _oemIdentification;

        [EcgMapping("Bank1:VendorSpecificContent", isRequired: true)]
        IEcgPropertyValue _vendorSpecificContent;

        public ulong ContentFormatVersion
        {
            get => _contentFormatVersion.IntValue;
            set => _contentFormatVersion.IntValue = value;
        }

        public ProgrammingValue OEMGTIN
        {
            get => _oemGTIN.ProgrammingValue;
            set => _oemGTIN.ProgrammingValue = value;
        }
        public ProgrammingValue OEMIdentification
        {
            get => _oemIdentification.ProgrammingValue;
            set => _oemIdentification.ProgrammingValue = value;
        }
        public ProgrammingValue VendorSpecificContent
        {
            get => _vendorSpecificContent.ProgrammingValue;
            set => _vendorSpecificContent.ProgrammingValue = value;
        }

        protected override string EnabledPropertyMappingName => "";

        protected override bool IsEnabledAdvanced()
        {
           
        if (this.ContentFormatVersion == 3)
            {
                return true;
            } 
            return false;
        }

        public LuminaireInfoFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
        }
    }
}
