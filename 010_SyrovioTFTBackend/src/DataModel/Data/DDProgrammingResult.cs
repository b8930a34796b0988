/*
 * Collects the outcome of programming one device into a record whose JSON keys are set by
 * JsonProperty. The constructor fills GTIN, firmware and hardware version from the first tag
 * reader it is given. The caller sets the remaining fields afterwards. The programming date is
 * produced at the moment it is read.
 */
using Newtonsoft.Json;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using System;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DDProgrammingResult
    {
        /// <summary>
        /// Each line tries nfc1, then nfc2, then nfc3: ?. turns a null tag into null and ?? moves
        /// on to the next. With only an Nfc3Tag, the TagContent values are used. With no tag, all
        /// three stay null. A tag whose register or content object is null throws instead of
        /// falling through.
        /// </summary>
        public DDProgrammingResult(Nfc1Tag _nfc1Tag = null, Nfc2Tag _nfc2Tag = null, Nfc3Tag _nfc3Tag = null)
        {
            GTIN = _nfc1Tag?.DeviceIdentificationRegistersNfc1.Gtin.ToString() ?? _nfc2Tag?.DeviceIdentificationRegisters.Gtin.ToString() ?? _nfc3Tag?.TagContent.Gtin.Value.ToString();
            FWVersion = _nfc1Tag?.DeviceIdentificationRegistersNfc1.FwMajorVersion.ToString() ?? _nfc2Tag?.DeviceIdentificationRegisters.FwMajorVersion.ToString() ?? _nfc3Tag?.TagContent.FW.Value.ToString();
            HWVersion = _nfc1Tag?.DeviceIdentificationRegistersNfc1.HwMajorVersion.ToString() ?? _nfc2Tag?.DeviceIdentificationRegisters.HwMajorVersion.ToString() ?? _nfc3Tag?.TagContent.HW.Value.ToString();
        }

        [JsonProperty("hostid")]
        public string HostID { get; set; }

        [JsonProperty("companyid")]
        public string CompanyID { get; set; }

        [JsonProperty("sessionid")]
        public string SessionID { get; set; }

        /// <summary>
        /// Evaluated on every read, so each serialization stamps the current UTC time with seven
        /// fractional digits and no zone suffix. The escaped colons stay literal whatever the
        /// culture's time separator.
        /// </summary>
        [JsonProperty("progdate")]
        public string ProgramDate => DateTime.UtcNow.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffff");

        [JsonProperty("gtin")]
        public string GTIN { get; set; }

        [JsonProperty("fw")]
        public string FWVersion { get; set; }

        [JsonProperty("hw")]
        public string HWVersion { get; set; }

        [JsonProperty("modelid")]
        public string ModelID { get; set; }

        [JsonProperty("serial")]
        public string SerialNumber { get; set; }

        [JsonProperty("config")]
        public string Config { get; set; }

        [JsonProperty("counter")]
        public string ProgrammedCountInCurrentSession { get; set; }

        [JsonProperty("result")]
        public string ProgramResult { get; set; }

        [JsonProperty("prog_if")]
        public string ProgrammingInterFaceType { get; set; }
    }
}
