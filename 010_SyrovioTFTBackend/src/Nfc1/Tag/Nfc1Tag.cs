/*
 * Holds what is known about one NFC1 tag: two serial strings, the parsed identification registers,
 * the block memory image, property values by name, a CRC result and a memory stream.
 */
using Syrovio.TFTBackend.Nfc1.TagStructures;
using System.Collections.Generic;
using System.IO;

namespace Syrovio.TFTBackend.Nfc1.Tag
{
    public class Nfc1Tag
    {
        public string NfcTagSerial { get; set; }

        public string SerialNumber { get; set; }

        public DeviceIdentificationRegistersNfc1 DeviceIdentificationRegistersNfc1 { get; set; }

        public TagMemory MemoryBanks { get; set; }
        public Dictionary<string, long> ContentPropertiesValues { get; set; }

        public bool CrcIsCorrect { get; set; }
        public MemoryStream OsrturStream { get; set; }
    }
}
