/*
 * Holds a byte image of the tag memory and a table of bit fields, each placed at a byte and bit
 * offset, and converts between the two. UpdateContent copies raw bytes into StoredTagData and
 * decodes each readable field into its Value. RestoreDataAll goes the other way, splicing the
 * Value of every field in Content back into StoredTagData while keeping the surrounding bits. Both
 * directions use DetermineNoBytes and little-endian assembly, so a field's lowest byte sits at its
 * byte offset. Two further methods encode a 4-bit value with three check bits and decode it again,
 * correcting a single flipped data bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc3.TagStructures
{
    public class TagContent
    {
        /// <summary>
        /// Raw tag image that the restore methods read and overwrite in place. Before restoring, it
        /// must already cover every field, which means at least 52 bytes because AccessCode1 spans
        /// bytes 48 to 51.
        /// </summary>
        public ByteArray StoredTagData = new ByteArray();

        /// <summary>
        /// Field table walked by the store and restore loops. Its values are the same TagField
        /// objects as the public fields, so a change made through either one is seen by the other.
        /// </summary>
        public Dictionary<string, TagField> Content = new Dictionary<string, TagField>();
        /// <summary>
        /// Maps outside names to keys of Content; only twelve of the fields have such a name.
        /// </summary>
        public Dictionary<string, string> ContentNames = new Dictionary<string, string>();

        /// <summary>
        /// Byte offsets 0 to 11 hold the duty-cycle fields, and LB5 to LB8 sit before LB1 to LB4 in
        /// memory.
        /// </summary>
        public TagField DutyCycleHB1_8 = new TagField(16, 0, true, false);
        public TagField DutyCycleImax = new TagField(16, 2, true, true);
        public TagField DutyCycleLB5 = new TagField(8, 4, true, false);
        public TagField DutyCycleLB6 = new TagField(8, 5, true, false);
        public TagField DutyCycleLB7 = new TagField(8, 6, true, false);
        public TagField DutyCycleLB8 = new TagField(8, 7, true, false);
        public TagField DutyCycleLB1 = new TagField(8, 8, true, false);
        public TagField DutyCycleLB2 = new TagField(8, 9, true, false);
        public TagField DutyCycleLB3 = new TagField(8, 10, true, false);
        public TagField DutyCycleLB4 = new TagField(8, 11, true, false);

        /// <summary>
        /// Not readable, so decoding never overwrites its Value, but RestoreDataAll still writes it
        /// back into the image; the same applies to AccessCode1.
        /// </summary>
        public TagField AccessCode2 = new TagField(32, 12, false, false);

        public TagField Current = new TagField(16, 24, true, true);
        public TagField HW = new TagField(8, 28, true, true);
        public TagField FW = new TagField(8, 29, true, true);
        public TagField Gtin = new TagField(48, 30, true, true);
        public TagField SwitchOffTime = new TagField(16, 36, true, false);
        public TagField OnOffCounter = new TagField(16, 38, true, true);
        public TagField OperatingTime = new TagField(32, 40, true, false);
        public TagField Assignment = new TagField(4, 44, true, true);
        public TagField CheckWriteProt = new TagField(8, 45, true, false);
        public TagField PwmPeriodImax = new TagField(16, 46, true, true);

        public TagField AccessCode1 = new TagField(32, 48, false, false);

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each name can appear only once per
        /// dictionary.
        /// </summary>
        public TagContent()
        {
            Content.Add("DutyCycleHB1_8", DutyCycleHB1_8);
            Content.Add("DutyCycleImax", DutyCycleImax);
            Content.Add("DutyCycleLB5", DutyCycleLB5);
            Content.Add("DutyCycleLB6", DutyCycleLB6);
            Content.Add("DutyCycleLB7", DutyCycleLB7);
            Content.Add("DutyCycleLB8", DutyCycleLB8);
            Content.Add("DutyCycleLB1", DutyCycleLB1);
            Content.Add("DutyCycleLB2", DutyCycleLB2);
            Content.Add("DutyCycleLB3", DutyCycleLB3);
            Content.Add("DutyCycleLB4", DutyCycleLB4);
            Content.Add("AccessCode2", AccessCode2);
            Content.Add("Current", Current);
            Content.Add("HW", HW);
            Content.Add("FW", FW);
            Content.Add("Gtin", Gtin);
            Content.Add("SwitchOffTime", SwitchOffTime);
            Content.Add("OnOffCounter", OnOffCounter);
            Content.Add("OperatingTime", OperatingTime);
            Content.Add("Assignment", Assignment);
            Content.Add("CheckWriteProt", CheckWriteProt);
            Content.Add("PwmPeriodImax", PwmPeriodImax);
            Content.Add("AccessCode1", AccessCode1);

            ContentNames.Add("NFC3:CLO-Adjust", "DutyCycleHB1_8");
            ContentNames.Add("NFC3:PWM-Cycle", "DutyCycleImax");
            ContentNames.Add("NFC3:CLO1", "DutyCycleLB1");
            ContentNames.Add("NFC3:CLO2", "DutyCycleLB2");
            ContentNames.Add("NFC3:CLO3", "DutyCycleLB3");
            ContentNames.Add("NFC3:CLO4", "DutyCycleLB4");
            ContentNames.Add("NFC3:CLO5", "DutyCycleLB5");
            ContentNames.Add("NFC3:CLO6", "DutyCycleLB6");
            ContentNames.Add("NFC3:CLO7", "DutyCycleLB7");
            ContentNames.Add("NFC3:CLO8", "DutyCycleLB8");
            ContentNames.Add("NFC3:Current", "Current");
            ContentNames.Add("NFC3:OpsTime", "OperatingTime");
        }


        /// <summary>
        /// Replaces the image with data, then decodes the fields from data.
        /// </summary>
        public void UpdateContent(ByteArray data)
        {
            TagDump(data);
            StoreDataAll(data);
        }

        public void TagDump(ByteArray data)
        {
            StoredTagData.Clear();
            StoredTagData.AddRange(data);
        }

        private void StoreDataAll(ByteArray data)
        {
            TagDump(data);
            foreach (KeyValuePair<string, TagField> mapItem in Content)
            {
                StoreDataSingleField(mapItem, data);
            }
        }

        /// <summary>
        /// A field whose IsReadable is false keeps its current Value.
        /// </summary>
        public void StoreDataSingleField(KeyValuePair<string, TagField> partOfContent, ByteArray data)
        {
            if (partOfContent.Value.IsReadable)
            {
                int byteCount = DetermineNoBytes(partOfContent);
                ulong bitmask = CreateBitMaskStore(partOfContent);

                partOfContent.Value.Value = DetermineValueStore(byteCount, bitmask, partOfContent, data);
            }
        }

        /// <summary>
        /// Counts the bytes a field spans: the whole bytes of its length, plus its leftover bits
        /// and bit offset rounded up to whole bytes. Example: Assignment has 4 bits at bit offset
        /// 0, which gives 0 whole bytes and a remainder of 4, so 1 byte. A 16-bit field at bit
        /// offset 3 gives 2 whole bytes and a remainder of 3, so 3 bytes.
        /// </summary>
        public int DetermineNoBytes(KeyValuePair<string, TagField> partOfContent)
        {
            int LengthPlusOffsetInBytes = partOfContent.Value.LengthInBits / 8;

            int LengthPlusOffsetInBits = partOfContent.Value.LengthInBits % 8 +
                                         partOfContent.Value.OffsetInBits;

            LengthPlusOffsetInBytes += LengthPlusOffsetInBits / 8;

            if (LengthPlusOffsetInBits % 8 != 0) LengthPlusOffsetInBytes++;

            return LengthPlusOffsetInBytes;
        }

        public ulong CreateBitMaskStore(KeyValuePair<string, TagField> partOfContent)
        {
            // Two raised to the length, minus one, gives a mask of the low bits; for example, 16
            // bits gives 0xFFFF. Math.Pow works in double, which holds these powers exactly up to
            // 2^53, and the widest field here is 48 bits.
            ulong number = (ulong)Math.Pow(2, partOfContent.Value.LengthInBits); // equal to Math.Pow(2,LengthInBits) -1
            number--;

            return number;
        }

        /// <summary>
        /// Builds a little-endian number from byteCount bytes starting at the field's byte offset,
        /// then shifts off the bit offset and masks the result to the field length. Example:
        /// Current at byte 24 holding 0x34, 0x12 yields 0x1234. byteCount must be at most 8 for the
        /// bytes to fit a ulong.
        /// </summary>
        public ulong DetermineValueStore(int byteCount, ulong bitmask, KeyValuePair<string, TagField> partOfContent, ByteArray data)
        {
            ulong value = 0;
            for (int actByte = 0; actByte < byteCount; ++actByte)
            {
                value += ((ulong)data[partOfContent.Value.OffsetInBytes + actByte] << (actByte * 8));
            }

            value >>= partOfContent.Value.OffsetInBits;
            value &= bitmask;

            return value;
        }

        /// <summary>
        /// Writes every field, readable or not, back into StoredTagData and returns that same
        /// object rather than a copy, so later changes to the image show through the returned
        /// reference.
        /// </summary>
        public ByteArray RestoreDataAll()
        {
            foreach (KeyValuePair<string, TagField> mapItem in Content)
            {
                RestoreDataSingleField(mapItem);
            }

            return StoredTagData;
        }

        public void RestoreDataSingleField(KeyValuePair<string, TagField> partOfContent)
        {
            // Order matters here: the mask and the current bytes are taken from the image before
            // RestoreValue overwrites those bytes.
            int byteCount = DetermineNoBytes(partOfContent);
            ulong bitmask = CreateBitMaskRestore(partOfContent);
            ulong value = DetermineValueRestore(byteCount, bitmask, partOfContent);

            RestoreValue(byteCount, value, partOfContent);
        }

        /// <summary>
        /// Inverts the field mask at the field's position, so ANDing with it clears only the
        /// field's own bits. Example: a 4-bit field at bit offset 0 gives ~0x0F, with every bit set
        /// except the low four.
        /// </summary>
        public ulong CreateBitMaskRestore(KeyValuePair<string, TagField> partOfContent)
        {
            ulong number = (ulong)Math.Pow(2, partOfContent.Value.LengthInBits); // equal to Math.Pow(2,LengthInBits) -1
            number--;
            number <<= partOfContent.Value.OffsetInBits;
            number = ~number;

            return number;
        }

        /// <summary>
        /// Keeps the neighbouring bits from the image and ORs in the field's Value at its bit
        /// offset. Example: Assignment's stored byte 0xA7 with Value 5 becomes (0xA7 &amp; ~0x0F) |
        /// 0x05 = 0xA5, which preserves the upper nibble.
        /// </summary>
        public ulong DetermineValueRestore(int byteCount, ulong bitmask, KeyValuePair<string, TagField> partOfContent)
        {
            ulong value = 0;
            for (int actByte = 0; actByte < byteCount; ++actByte)
            {
                value += ((ulong)StoredTagData[partOfContent.Value.OffsetInBytes + actByte] << (actByte * 8));
            }

            value &= bitmask;
            value |= (partOfContent.Value.Value << partOfContent.Value.OffsetInBits);

            return value;
        }

        /// <summary>
        /// Splits the merged value into byteCount bytes, lowest first, matching the order
        /// DetermineValueRestore read them in, and copies them over the image at the field's byte
        /// offset.
        /// </summary>
        public void RestoreValue(int byteCount, ulong value, KeyValuePair<string, TagField> partOfContent)
        {
            ByteArray valueInByteArray = new ByteArray();

            for (int actByte = 0; actByte < byteCount; ++actByte)
            {
                valueInByteArray.Add((byte)(value >> (8 * actByte)));
            }

            StoredTagData.Copy(partOfContent.Value.OffsetInBytes, valueInByteArray);
        }

        /// <summary>
        /// Encodes the low 4 bits of value into a 7-bit code word. Data bits 3, 2, 1 and 0 go to
        /// positions 6, 5, 4 and 2, and the check bits go to positions 3, 1 and 0. The upper 4 bits
        /// of value are ignored.
        /// </summary>
        public byte CalcDataPlusEccFromValue(byte value)
        {
            byte dataPlusEcc = 0;
            byte value4 = 0;
            byte value3 = 0;
            byte value2 = 0;
            byte value1 = 0;


            if ((value & 0b00001000) == 0b00001000)
            {
                // Each data bit has its own 3-bit code (7, 6, 5 or 3), and the XOR of the codes of
                // all set bits forms the check bits.
                value4 = 0b00000111;    // data 3 (of 4)
                dataPlusEcc |= 0b01000000;   // bit 6 in dataPlusEcc
            }
            if ((value & 0b00000100) == 0b00000100)
            {
                value3 = 0b00000110;    // data 2 (of 4)
                dataPlusEcc |= 0b00100000;    // bit 5 in dataPlusEcc
            }
            if ((value & 0b00000010) == 0b00000010)
            {
                value2 = 0b00000101;    // data 1 (of 4)
                dataPlusEcc |= 0b00010000;    // bit 4 in dataPlusEcc
            }
            if ((value & 0b00000001) == 0b00000001)
            {
                value1 = 0b00000011;    // data 0 (of 4)
                dataPlusEcc |= 0b00000100;    // bit 2 in dataPlusEcc
            }

            byte eccCalc = (byte)(value4 ^ value3 ^ value2 ^ value1);

            if ((eccCalc & 0b00000100) == 0b00000100)
            {
                dataPlusEcc |= 0b00001000;    // bit 3 in dataPlusEcc
            }
            if ((eccCalc & 0b00000010) == 0b00000010)
            {
                dataPlusEcc |= 0b00000010;    // bit 1 in dataPlusEcc
            }
            if ((eccCalc & 0b00000001) == 0b00000001)
            {
                dataPlusEcc |= 0b00000001;    // bit 0 in dataPlusEcc
            }

            // Shifting left leaves bit 0 clear and places the code word in bits 1 to 7. Example:
            // value 0b1011 sets positions 6, 4 and 2 (0x54), and the check value 7^5^3 = 1 sets
            // bit 0, giving 0x55, which is returned as 0xAA.
            return (byte)(dataPlusEcc << 1);
        }

        /// <summary>
        /// Reverses CalcDataPlusEccFromValue. It drops bit 0 of the input, reads the data and check
        /// bits back from their positions, and compares check bits recomputed from the data with
        /// the stored ones.
        /// </summary>
        public byte CalcValueFromDataPlusEcc(byte dataPlusEcc)
        {
            dataPlusEcc >>= 1;

            byte value = 0;
            byte value4 = 0;
            byte value3 = 0;
            byte value2 = 0;
            byte value1 = 0;
            byte eccSource = 0;

            if ((dataPlusEcc & 0b01000000) == 0b01000000)
            {
                value4 = 0b00000111;    // data 3 (of 4)
                value |= 0b00001000;   // bit 3 in value
            }
            if ((dataPlusEcc & 0b00100000) == 0b00100000)
            {
                value3 = 0b00000110;    // data 2 (of 4)
                value |= 0b00000100;   // bit 2 in value
            }
            if ((dataPlusEcc & 0b00010000) == 0b00010000)
            {
                value2 = 0b00000101;    // data 1 (of 4)
                value |= 0b00000010;   // bit 1 in value
            }
            if ((dataPlusEcc & 0b00000100) == 0b00000100)
            {
                value1 = 0b00000011;    // data 0 (of 4)
                value |= 0b00000001;   // bit 0 in value
            }

            if ((dataPlusEcc & 0b00001000) == 0b00001000)
            {
                eccSource |= 0b00000100;  // bit 2 from ecc
            }
            if ((dataPlusEcc & 0b00000010) == 0b00000010)
            {
                eccSource |= 0b00000010;  // bit 1 from ecc
            }
            if ((dataPlusEcc & 0b00000001) == 0b00000001)
            {
                eccSource |= 0b00000001;  // bit 0 from ecc
            }

            byte eccCalc = (byte)(value4 ^ value3 ^ value2 ^ value1);
            // A result of zero means the data and check bits agree. A result equal to one data
            // bit's code flips that bit, while a result of 1, 2 or 4 points at a check bit and
            // leaves value unchanged. Example: 0xEA (0xAA with input bit 6 also set) decodes to
            // 0xF with stored check 1. The recomputed check is 7^6^5^3 = 7, so the result is 6,
            // which flips bit 2 and returns 0b1011.
            byte eccCheck = (byte)(eccCalc ^ eccSource);
            bool eccIsOk = eccCheck == 0;

            if (!eccIsOk)
            {
                // single bit error: the syndrome gives the position of the flipped bit
                if (eccCheck == 0b00000111) value ^= 0b00001000;
                else if (eccCheck == 0b00000110) value ^= 0b00000100;
                else if (eccCheck == 0b00000101) value ^= 0b00000010;
                else if (eccCheck == 0b00000011) value ^= 0b00000001;
            }

            return value;
        }




    }
}
