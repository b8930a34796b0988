/*
 * Plain data holder for one tag: identifiers, lock bytes, operating time, two sets of eight level
 * and time values, the decoded TagContent, and a name-to-number dictionary.
 */
using System.Collections.Generic;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.Nfc3.TagStructures;

namespace Syrovio.TFTBackend.Nfc3.Tag
{
    public class Nfc3Tag
    {
        /// <summary>
        /// Only code in this assembly can set TagSerialNumber and NfcTagSerial, while SerialNumber
        /// is publicly settable.
        /// </summary>
        public ByteArray TagSerialNumber { get; internal set; }
        public string SerialNumber { get; set; }
        public string NfcTagSerial { get; internal set; }

        public ByteArray BlockLock { get; set; }

        public uint BlockLockUint32 { get; set; }


        public uint OpTimeHours { get; set; }
        public uint OpTimeMinutes { get; set; }

        // DutyCycleLB[1..8]
        public uint CloLvl1 { get; set; }
        public uint CloLvl2 { get; set; }
        public uint CloLvl3 { get; set; }
        public uint CloLvl4 { get; set; }
        public uint CloLvl5 { get; set; }
        public uint CloLvl6 { get; set; }
        public uint CloLvl7 { get; set; }
        public uint CloLvl8 { get; set; }

        public uint CloTime1 { get; set; }
        public uint CloTime2 { get; set; }
        public uint CloTime3 { get; set; }
        public uint CloTime4 { get; set; }
        public uint CloTime5 { get; set; }
        public uint CloTime6 { get; set; }
        public uint CloTime7 { get; set; }
        public uint CloTime8 { get; set; }


        public TagContent TagContent { get; set; }

        public Dictionary<string, long> ContentPropertyValues { get; set; }

        /// <summary>
        /// Creates an empty TagContent and an empty dictionary, so both are non-null until they are
        /// reassigned through their public setters.
        /// </summary>
        public Nfc3Tag()
        {
            TagContent = new TagContent();
            ContentPropertyValues = new Dictionary<string, long>();
        }
    }
}
