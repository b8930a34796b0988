/*
 * Holds luminaire information as a ulong ContentFormatVersion and three ProgrammingValue fields.
 * ExtractAdditionalLumInfoFromContentProperty returns the additional luminaire information as a
 * string, and UpdateVendorSpecificContent takes such a string back.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ILuminaireInfoFeature : IFeature
    {
        ulong ContentFormatVersion { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue OEMGTIN { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue OEMIdentification { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue VendorSpecificContent { get; set; }
        string ExtractAdditionalLumInfoFromContentProperty();
        void UpdateVendorSpecificContent(string additionalLuminaireInformation);
    }
}
