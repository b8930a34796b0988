/*
 * Exposes a luminaire data bank (format version, OEM GTIN, OEM identification, vendor specific
 * content) and converts between the vendor specific bytes and a text. Reading decodes UTF-8 up to
 * the first 0x00 or 0xFF byte. Writing encodes UTF-8 into a zero-filled array of the content's
 * current length and replaces the value. The feature is enabled only for format version 3, the
 * same format in which the text is read.
 */
using MvvmCross.Plugin.Messenger;
using System;
using System.Text;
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
            // Unlike the long properties of the other features, the full 64-bit value passes
            // through unchanged.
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

        /// <summary>
        /// Content format 3 keeps the additional luminaire information as text in the vendor specific content, ended
        /// by a 0x00 or 0xFF byte or by the end of the content. Other formats carry none.
        /// </summary>
        public static string ExtractAdditionalLumInfoFromContentProperty(ulong contentFormatVersion, byte[] vendorSpecificContent)
        {
            if (contentFormatVersion != AdditionalInformationContentFormat || vendorSpecificContent == null)
                return string.Empty;
            // FindIndex returns -1 when no terminator occurs, and that becomes the full array
            // length. For example, bytes 41 42 00 43 give length 2 and the text "AB", while a
            // leading 0xFF gives an empty string.
            int length = Array.FindIndex(vendorSpecificContent, b => b == 0x00 || b == 0xFF);
            return Encoding.UTF8.GetString(vendorSpecificContent, 0, length < 0 ? vendorSpecificContent.Length : length);
        }

        public string ExtractAdditionalLumInfoFromContentProperty()
        {
            // A content that is not an array is passed as null and so yields an empty string.
            return ExtractAdditionalLumInfoFromContentProperty(ContentFormatVersion, VendorSpecificContent.IsArray ? VendorSpecificContent._arrayProgrammingValue : null);
        }

        /// <summary>
        /// Writes the text into the vendor specific content, cut to the content's length and filled up with 0x00.
        /// </summary>
        public void UpdateVendorSpecificContent(string additionalLuminaireInformation)
        {
            // Nothing is written when the content is not an array, and the caller gets no sign of
            // it.
            if (!VendorSpecificContent.IsArray)
                return;
            // The new array takes the current content's length, so the stored size never changes.
            // A text of 10 UTF-8 bytes written into an 8-byte content keeps its first 8 bytes and
            // no terminator, and the reader then treats the end of the content as the end of the
            // text.
            var content = new byte[VendorSpecificContent.Length];
            var text = Encoding.UTF8.GetBytes(additionalLuminaireInformation ?? string.Empty);
            Array.Copy(text, content, Math.Min(text.Length, content.Length));
            // The format version is left as it is, so the written text reads back only when
            // ContentFormatVersion is 3.
            VendorSpecificContent = new ProgrammingValue(content);
        }

        private const ulong AdditionalInformationContentFormat = 3;

        protected override string EnabledPropertyMappingName => "";

        protected override bool IsEnabledAdvanced()
        {
           
        // The literal 3 matches AdditionalInformationContentFormat, so the feature is enabled in
        // the same format case in which the extraction method reads text.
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
