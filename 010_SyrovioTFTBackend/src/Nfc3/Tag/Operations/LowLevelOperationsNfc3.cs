/*
 * Performs single reader operations on an NFC3 tag and converts between raw tag fields and decoded
 * values. A read fills tag.TagContent from a full memory image, decodes the duty-cycle bytes into
 * CLO times and levels, and builds the ContentPropertyValues map. Writes go block by block, and
 * WriteRestriction skips excluded blocks, access-code blocks and blocks whose lock bits forbid
 * writing. Access codes and lock bytes are changed in memory by the Update methods and reach the
 * tag only through SetAccessCodes or SetBlockLock. Multi-byte values are packed least significant
 * byte first, except the serial number.
 */
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.Nfc3.Tag.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.TFTBackend.Nfc2;

namespace Syrovio.TFTBackend.Nfc3.Tag.Operations
{
    public class LowLevelOperationsNfc3
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger();
        private INfcReader _reader;
        private IPasswordGeneratingServiceNfc3 _passwordService;
        /// <summary>
        /// These are byte offsets, not block numbers: WriteRestriction compares them with
        /// blockNumber * TagBlockSize.
        /// </summary>
        private readonly int[] _blockNumberToExclude = { 0x10, 0x14, 0x24, 0x2c };
        /// <summary>
        /// Maps a CLO level from 51 to 100 (keys 0x33 to 0x64, with no gaps) to a 6-bit code from
        /// 0x01 to 0x3F; the constructor fills it once.
        /// </summary>
        private Dictionary<UInt32, UInt32> lookUpTable = new Dictionary<uint, uint>();

        public LowLevelOperationsNfc3(INfcReader reader, IPasswordGeneratingServiceNfc3 passwordService)
        {
            _reader = reader;
            _passwordService = passwordService;
            initLookUpTable();
        }

        /// <summary>
        /// Folds the serial-number bytes into an unsigned integer with the first byte most
        /// significant, e.g. {0x01, 0x02} gives 258 and the string "258". With more than eight
        /// bytes, the earliest ones are shifted out.
        /// </summary>
        public void ReadSerialNumber(Nfc3Tag tag)
        {
            log.Info("Getting the serial number of the tag.");
            tag.TagSerialNumber = _reader.GetSerialNumber();
            ulong _u64TID = 0;
            for (int i = 0; i < tag.TagSerialNumber.Count; i++)
            {
                _u64TID <<= 8;
                _u64TID += tag.TagSerialNumber[i];
            }
            tag.SerialNumber = _u64TID.ToString();
        }

        /// <summary>
        /// Returns true or throws, because PresentAccessCode never returns false.
        /// </summary>
        public bool PresentAccessCodes(Nfc3Tag tag)
        {
            log.Info("Presenting the access codes.");
            ulong password = GenerateAccessCode(tag);
            return PresentAccessCode(tag, password);
        }

        /// <summary>
        /// Converts the password string from the service into bytes and packs them with the first
        /// byte least significant, e.g. bytes {0x12, 0x34} give 0x3412.
        /// </summary>
        private ulong GenerateAccessCode(Nfc3Tag tag)
        {
            string generatedPassword = _passwordService.GeneratePassword(tag.TagSerialNumber.ToArray());
            ByteArray ba = new ByteArray(ByteArray.StringToByteArray(generatedPassword));
            ulong acc = 0;
            for (int i = 0; i < ba.Count; ++i)
            {
                acc += (ulong)(ba[i] << (i * 8));
            }
            return acc;
        }

        private bool PresentAccessCode(Nfc3Tag tag, ulong password)
        {
            try
            {
                // A probe write to the CheckWriteProt offset; if the tag accepts it, no access
                // code is needed and the password is not sent.
                _reader.Write(tag.TagContent.CheckWriteProt.OffsetInBytes, new ByteArray(0, 1));
                log.Info("No access codes set or Tag already unlocked!");
                return true;
            }
            catch
            {
                try
                {
                    // After a failed probe, the generated code is written to the AccessCode1
                    // offset, least significant byte first and LengthInBits / 8 bytes long; a
                    // successful write counts as unlocked, and the code stays in TagContent.
                    tag.TagContent.AccessCode1.Value = password;
                    ByteArray accBa = new ByteArray();
                    for (int i = 0; i < (tag.TagContent.AccessCode1.LengthInBits / 8); i++)
                    {
                        accBa.Add((byte)(tag.TagContent.AccessCode1.Value >> (8 * i)));
                    }
                    _reader.Write(tag.TagContent.AccessCode1.OffsetInBytes, accBa);
                    log.Info("Access Code #1 authentication with generated password successful!");
                    return true;
                }
                catch (Exception ex)
                {
                    // A rejected code is cleared from TagContent before the exception goes to the
                    // caller.
                    tag.TagContent.AccessCode1.Value = 0;
                    log.Error("Access Code #1 authentication with generated password failed!");
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Returns false when the reader returns any length other than TagSize, or when a step
        /// throws; the exception is logged and not rethrown. UpdateContent runs before both
        /// decoders because they read from TagContent.
        /// </summary>
        public bool Read(Nfc3Tag tag)
        {
            try
            {
                ByteArray _taginfo = _reader.Read(MemoryConstantsNfc3.TagStartAddress, MemoryConstantsNfc3.TagSize);
                //Check if get the tag info length correct
                if (_taginfo.Count == MemoryConstantsNfc3.TagSize)
                {
                    tag.TagContent.UpdateContent(_taginfo);
                    ConvertTagToClo(tag);
                    ReadContentPropertyValues(tag);
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
            return false;
        }

        public void ReadContentPropertyValues(Nfc3Tag tag)
        {
            // A fresh map on each call, so Add never meets a key left from an earlier read.
            tag.ContentPropertyValues = new Dictionary<string, long>();

            tag.ContentPropertyValues.Add("NFC3:Current", (long)tag.TagContent.Current.Value);
            // Sets tag.OpTimeHours, which the next entry needs.
            ConvertOpTimeToHoursMinutes(tag);
            // Scales hours by 0.06 and rounds to the nearest integer, e.g. 100 hours give 6.
            tag.ContentPropertyValues.Add("NFC3:OpsTime", Convert.ToInt64(tag.OpTimeHours * 0.06));
            // The CLO entries carry the raw duty-cycle register values, not the times and levels
            // decoded by ConvertTagToClo.
            tag.ContentPropertyValues.Add("NFC3:CLO1", (long)tag.TagContent.DutyCycleLB1.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO2", (long)tag.TagContent.DutyCycleLB2.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO3", (long)tag.TagContent.DutyCycleLB3.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO4", (long)tag.TagContent.DutyCycleLB4.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO5", (long)tag.TagContent.DutyCycleLB5.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO6", (long)tag.TagContent.DutyCycleLB6.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO7", (long)tag.TagContent.DutyCycleLB7.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO8", (long)tag.TagContent.DutyCycleLB8.Value);
            tag.ContentPropertyValues.Add("NFC3:CLO-Adjust", (long)tag.TagContent.DutyCycleHB1_8.Value);
            tag.ContentPropertyValues.Add("NFC3:PWM-Cycle", (long)tag.TagContent.DutyCycleImax.Value);

        }

        public void ReadFromSrec(Nfc3Tag tag, ByteArray srec)
        {
            // An image of any other length is ignored without an error, and TagContent stays as it
            // was.
            if (srec.Count == MemoryConstantsNfc3.TagSize)
            {
                tag.TagContent.UpdateContent(srec);
            }
        }

        /// <summary>
        /// Writes block index of the full image data to the same byte offset on the tag, e.g. with
        /// a block size of 4, index 3 sends bytes 12 to 15 to offset 12. The dataBlock argument
        /// must be non-null, but its contents are replaced by the slice. A restricted block is
        /// skipped silently.
        /// </summary>
        public void Write(Nfc3Tag tag, ByteArray dataBlock, ByteArray data, int index)
        {
            if (dataBlock == null)
            {
                throw new ArgumentNullException(nameof(dataBlock));
            }

            if (!WriteRestriction(tag, index))
            {
                dataBlock = data.Mid(index * MemoryConstantsNfc3.TagBlockSize, MemoryConstantsNfc3.TagBlockSize);
                _reader.Write(index * MemoryConstantsNfc3.TagBlockSize, dataBlock);
            }
        }

        /// <summary>
        /// Returns true when the block must not be written. It needs tag.BlockLock to be loaded
        /// first, e.g. by ReadBlockLock.
        /// </summary>
        private bool WriteRestriction(Nfc3Tag tag, int blockNumber)
        {
            if (_blockNumberToExclude.Contains(blockNumber * MemoryConstantsNfc3.TagBlockSize))
                return true;
            if (blockNumber == MemoryConstantsNfc3.AccessCode1BlockNumber)
                return true;
            if (blockNumber == MemoryConstantsNfc3.AccessCode2BlockNumber)
                return true;
            // Packs the lock bytes least significant first. Each block owns two bits at position 2
            // * blockNumber, and only the pattern 10 (value 2) permits writing. E.g. block 3 with
            // lock word 0x80: (0x80 >> 6) & 3 = 2, so the block is written; values 0, 1 and 3 all
            // block it.
            uint bl = 0;
            for (int i = 0; i < tag.BlockLock.Count; ++i)
            {
                bl += (uint)tag.BlockLock[i] << (i * 8);
            }
            //2 bits per block
            bl >>= 2 * blockNumber;
            bl &= (uint)0x3;
            if (bl == 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the in-memory access codes to the tag: mode 0 writes code 1, mode 1 writes code
        /// 2, and mode 2 writes code 1 then code 2. Returns 0 on success, or for any other mode,
        /// where nothing is written. Returns 1 if writing code 1 failed and 2 if writing code 2
        /// failed; in mode 2 a failed code 1 stops before code 2. Each code goes out least
        /// significant byte first, LengthInBits / 8 bytes long, e.g. a 32-bit 0x11223344 as 44 33
        /// 22 11.
        /// </summary>
        public int SetAccessCodes(Nfc3Tag tag, int AccessCodeMode)
        {
            ByteArray AccessCode1 = new ByteArray();
            ByteArray AccessCode2 = new ByteArray();

            switch (AccessCodeMode)
            {
                //AC1 only
                case 0:
                    for (int i = 0; i < (tag.TagContent.AccessCode1.LengthInBits / 8); i++)
                    {
                        AccessCode1.Add((byte)(tag.TagContent.AccessCode1.Value >> (8 * i)));
                    }

                    try
                    {
                        _reader.Write(tag.TagContent.AccessCode1.OffsetInBytes, AccessCode1);
                    }
                    catch
                    {
                        return 1;
                    }

                    break;
                //AC2 only
                case 1:
                    for (int i = 0; i < (tag.TagContent.AccessCode2.LengthInBits / 8); i++)
                    {
                        AccessCode2.Add((byte)(tag.TagContent.AccessCode2.Value >> (8 * i)));
                    }

                    try
                    {
                        _reader.Write(tag.TagContent.AccessCode2.OffsetInBytes, AccessCode2);
                    }
                    catch
                    {
                        return 2;
                    }

                    break;
                //AC1 + AC2        
                case 2:
                    for (int i = 0; i < (tag.TagContent.AccessCode1.LengthInBits / 8); i++)
                    {
                        AccessCode1.Add((byte)(tag.TagContent.AccessCode1.Value >> (8 * i)));
                    }

                    try
                    {
                        _reader.Write(tag.TagContent.AccessCode1.OffsetInBytes, AccessCode1);
                    }
                    catch
                    {
                        return 1;
                    }

                    for (int i = 0; i < (tag.TagContent.AccessCode2.LengthInBits / 8); i++)
                    {
                        AccessCode2.Add((byte)(tag.TagContent.AccessCode2.Value >> (8 * i)));
                    }

                    try
                    {
                        _reader.Write(tag.TagContent.AccessCode2.OffsetInBytes, AccessCode2);
                    }
                    catch
                    {
                        return 2;
                    }

                    break;
            }

            return 0;
        }

        /// <summary>
        /// Changes only TagContent, using the same mode numbers as SetAccessCodes, which must be
        /// called afterwards to reach the tag. Other modes change nothing.
        /// </summary>
        public void UpdateAccessCode(Nfc3Tag tag, uint AccessCode, int AccessCodeMode)
        {
            switch (AccessCodeMode)
            {
                case 0:
                    tag.TagContent.AccessCode1.Value = AccessCode;
                    break;
                case 1:
                    tag.TagContent.AccessCode2.Value = AccessCode;
                    break;
                case 2:
                    tag.TagContent.AccessCode1.Value = AccessCode;
                    tag.TagContent.AccessCode2.Value = AccessCode;
                    break;
            }
        }

        /// <summary>
        /// Keeps the raw lock bytes and a packed copy with the first byte least significant, e.g.
        /// {0x80, 0x01} gives 0x0180. If the read throws, it is logged, false is returned and both
        /// fields keep their earlier values.
        /// </summary>
        public bool ReadBlockLock(Nfc3Tag tag)
        {
            try
            {
                tag.BlockLock = _reader.Read(MemoryConstantsNfc3.LockInfoStartAddress, MemoryConstantsNfc3.LockInfoSize);

                tag.BlockLockUint32 = 0;
                for (int i = 0; i < tag.BlockLock.Count; ++i)
                {
                    tag.BlockLockUint32 += (uint)tag.BlockLock[i] << (i * 8);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes tag.BlockLock as it stands; errors are logged and rethrown.
        /// </summary>
        public void SetBlockLock(Nfc3Tag tag)
        {
            try
            {
                _reader.Write(MemoryConstantsNfc3.LockInfoStartAddress, tag.BlockLock);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes only the in-memory copy: the value is split into LockInfoSize bytes, least
        /// significant first, and copied over the start of tag.BlockLock, which must already exist.
        /// SetBlockLock then writes it to the tag.
        /// </summary>
        public void UpdateBlockLock(Nfc3Tag tag, UInt32 BlockLock)
        {
            tag.BlockLockUint32 = BlockLock;

            ByteArray tempArray = new ByteArray();
            for (int i = 0; i < MemoryConstantsNfc3.LockInfoSize; i++)
            {
                tempArray.Add((byte)(tag.BlockLockUint32 >> (8 * i)));
            }

            tag.BlockLock.Copy(0, tempArray);
        }


        /// <summary>
        /// Each of the four OperatingTime bytes and two SwitchOffTime bytes is decoded by
        /// CalcValueFromDataPlusEcc. The four operating-time results fill successive 4-bit
        /// positions of a count of 4-hour steps. The switch-off pair forms one byte: its top two
        /// bits add 0 to 3 hours and its low six bits are minutes. E.g. digits 5, 0, 0, 0 with
        /// switch-off byte 0x5E (binary 01 011110) give 5 * 4 + 1 = 21 hours and 30 minutes.
        /// </summary>
        public void ConvertOpTimeToHoursMinutes(Nfc3Tag tag)
        {
            byte opTimeDeca_Hours_LB = tag.TagContent.CalcValueFromDataPlusEcc((byte)(tag.TagContent.OperatingTime.Value & 0xFF));
            byte opTimeUnits_Hours_LB = tag.TagContent.CalcValueFromDataPlusEcc((byte)((tag.TagContent.OperatingTime.Value >> 8) & 0xFF));
            byte opTimeDeca_Hours_HB = tag.TagContent.CalcValueFromDataPlusEcc((byte)((tag.TagContent.OperatingTime.Value >> 16) & 0xFF));
            byte opTimeUnits_Hours_HB = tag.TagContent.CalcValueFromDataPlusEcc((byte)((tag.TagContent.OperatingTime.Value >> 24) & 0xFF));

            byte switchOffTime_Minutes_LB = tag.TagContent.CalcValueFromDataPlusEcc((byte)(tag.TagContent.SwitchOffTime.Value & 0xFF));
            byte switchOffTime_Minutes_HB = tag.TagContent.CalcValueFromDataPlusEcc((byte)((tag.TagContent.SwitchOffTime.Value >> 8) & 0xFF));

            uint OpTimeHighPart = (uint)(opTimeDeca_Hours_LB + ((uint)opTimeUnits_Hours_LB << 4) + ((uint)opTimeDeca_Hours_HB << 8) + ((uint)opTimeUnits_Hours_HB << 12)) * 4;

            uint SwitchOffTime = switchOffTime_Minutes_LB + ((uint)switchOffTime_Minutes_HB << 4);

            tag.OpTimeHours = OpTimeHighPart + ((SwitchOffTime >> 6) & 0x3);
            tag.OpTimeMinutes = SwitchOffTime & 0x3F;
        }

        /// <summary>
        /// Reverses ConvertOpTimeToHoursMinutes after clamping the tag's own fields: 262140 hours
        /// is 65535 four-hour steps, and minutes stop at 59. E.g. 21 hours 30 minutes: 21 % 4 = 1
        /// gives a low byte of 0x40 + 30 = 0x5E, and 21 &gt;&gt; 2 = 5 gives digits 5, 0, 0, 0.
        /// Each 4-bit digit is encoded into a byte by CalcDataPlusEccFromValue.
        /// </summary>
        public void ConvertHoursMinutesToOpTime(Nfc3Tag tag)
        {
            if (tag.OpTimeHours > 262140)
                tag.OpTimeHours = 262140;

            if (tag.OpTimeMinutes > 59)
                tag.OpTimeMinutes = 59;

            // After the clamps, the combined value is at most 3 * 64 + 59 = 251, which fits in a
            // byte.
            byte OpTimeLowPart = (byte)(tag.OpTimeHours % 4);

            OpTimeLowPart = (byte)((OpTimeLowPart << 6) + tag.OpTimeMinutes);

            byte opTimeDeca_Hours_LB = tag.TagContent.CalcDataPlusEccFromValue((byte)((tag.OpTimeHours >> 2) & 0xF));
            byte opTimeUnits_Hours_LB = tag.TagContent.CalcDataPlusEccFromValue((byte)((tag.OpTimeHours >> 2 >> 4) & 0xF));
            byte opTimeDeca_Hours_HB = tag.TagContent.CalcDataPlusEccFromValue((byte)((tag.OpTimeHours >> 2 >> 8) & 0xF));
            byte opTimeUnits_Hours_HB = tag.TagContent.CalcDataPlusEccFromValue((byte)((tag.OpTimeHours >> 2 >> 12) & 0xF));

            byte switchOffTime_Minutes_LB = tag.TagContent.CalcDataPlusEccFromValue((byte)(OpTimeLowPart & 0xF));
            byte switchOffTime_Minutes_HB = tag.TagContent.CalcDataPlusEccFromValue((byte)((OpTimeLowPart >> 4) & 0xF));

            tag.TagContent.OperatingTime.Value = (ulong)opTimeDeca_Hours_LB + ((ulong)opTimeUnits_Hours_LB << 8) + ((ulong)opTimeDeca_Hours_HB << 16) + ((ulong)opTimeUnits_Hours_HB << 24);

            tag.TagContent.SwitchOffTime.Value = (ulong)switchOffTime_Minutes_LB + ((ulong)switchOffTime_Minutes_HB << 8);
        }

        /// <summary>
        /// For each of the eight channels, the time is clamped to 0x1E000 (15 * 0x2000, written
        /// back to the tag) and divided by 0x2000 with truncation into the low nibble. LUTable maps
        /// the level to a 6-bit code: its low four bits fill the high nibble, and its bits 4 and 5
        /// go to the two-bit slot 2 * (n - 1) of DutyCycleHB1_8. E.g. time 0x6000 with level 75
        /// (code 0x1F) gives DutyCycleLB 0xF3 and a slot value of 1.
        /// </summary>
        public void ConvertCloToTag(Nfc3Tag tag)
        {
            if (tag.CloTime1 > 0x1E000)
                tag.CloTime1 = 0x1E000;

            uint CloLvl1 = LUTable(tag.CloLvl1);
            tag.TagContent.DutyCycleLB1.Value = (byte)((byte)(tag.CloTime1 / 0x2000) | (byte)((CloLvl1 & 0xF) << 4));


            if (tag.CloTime2 > 0x1E000)
                tag.CloTime2 = 0x1E000;

            uint CloLvl2 = LUTable(tag.CloLvl2);
            tag.TagContent.DutyCycleLB2.Value = (byte)((byte)(tag.CloTime2 / 0x2000) | (byte)((CloLvl2 & 0xF) << 4));

            if (tag.CloTime3 > 0x1E000)
                tag.CloTime3 = 0x1E000;

            uint CloLvl3 = LUTable(tag.CloLvl3);
            tag.TagContent.DutyCycleLB3.Value = (byte)((byte)(tag.CloTime3 / 0x2000) | (byte)((CloLvl3 & 0xF) << 4));

            if (tag.CloTime4 > 0x1E000)
                tag.CloTime4 = 0x1E000;

            uint CloLvl4 = LUTable(tag.CloLvl4);
            tag.TagContent.DutyCycleLB4.Value = (byte)((byte)(tag.CloTime4 / 0x2000) | (byte)((CloLvl4 & 0xF) << 4));

            if (tag.CloTime5 > 0x1E000)
                tag.CloTime5 = 0x1E000;

            uint CloLvl5 = LUTable(tag.CloLvl5);
            tag.TagContent.DutyCycleLB5.Value = (byte)((byte)(tag.CloTime5 / 0x2000) | (byte)((CloLvl5 & 0xF) << 4));

            if (tag.CloTime6 > 0x1E000)
                tag.CloTime6 = 0x1E000;

            uint CloLvl6 = LUTable(tag.CloLvl6);
            tag.TagContent.DutyCycleLB6.Value = (byte)((byte)(tag.CloTime6 / 0x2000) | (byte)((CloLvl6 & 0xF) << 4));

            if (tag.CloTime7 > 0x1E000)
                tag.CloTime7 = 0x1E000;

            uint CloLvl7 = LUTable(tag.CloLvl7);
            tag.TagContent.DutyCycleLB7.Value = (byte)((byte)(tag.CloTime7 / 0x2000) | (byte)((CloLvl7 & 0xF) << 4));

            if (tag.CloTime8 > 0x1E000)
                tag.CloTime8 = 0x1E000;

            uint CloLvl8 = LUTable(tag.CloLvl8);
            tag.TagContent.DutyCycleLB8.Value = (byte)((byte)(tag.CloTime8 / 0x2000) | (byte)((CloLvl8 & 0xF) << 4));


            // Cleared first, so slots from an earlier encode do not survive the OR steps.
            tag.TagContent.DutyCycleHB1_8.Value = 0;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl1 & 0x30) >> 4;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl2 & 0x30) >> 2;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl3 & 0x30) >> 0;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl4 & 0x30) << 2;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl5 & 0x30) << 4;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl6 & 0x30) << 6;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl7 & 0x30) << 8;
            tag.TagContent.DutyCycleHB1_8.Value = (tag.TagContent.DutyCycleHB1_8.Value) | (CloLvl8 & 0x30) << 10;

        }

        /// <summary>
        /// Reverses ConvertCloToTag. The time is the low nibble * 8192, so only multiples of 0x2000
        /// come back. The level code is the high nibble plus the channel's two-bit slot from
        /// DutyCycleHB1_8 as bits 4 and 5. The level is (code + 64) * 100 / 128 + 1 with integer
        /// division, e.g. code 0x1F: 95 * 100 / 128 = 74, plus 1 gives 75. Code 0x01 gives 51 and
        /// 0x3F gives 100, matching the ends of the lookup table.
        /// </summary>
        public void ConvertTagToClo(Nfc3Tag tag)
        {
            ulong LSD;
            ulong MSD;
            ulong MidSD;

            LSD = (tag.TagContent.DutyCycleLB1.Value & 0x0F);
            tag.CloTime1 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB1.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0x03;
            MSD = MSD << 4;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl1 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB2.Value & 0x0F);
            tag.CloTime2 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB2.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0x0C;
            MSD = MSD << 2;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl2 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB3.Value & 0x0F);
            tag.CloTime3 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB3.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0x30;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl3 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB4.Value & 0x0F);
            tag.CloTime4 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB4.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0xC0;
            MSD = MSD >> 2;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl4 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB5.Value & 0x0F);
            tag.CloTime5 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB5.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0x300;
            MSD = MSD >> 4;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl5 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB6.Value & 0x0F);
            tag.CloTime6 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB6.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0xC00;
            MSD = MSD >> 6;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl6 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB7.Value & 0x0F);
            tag.CloTime7 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB7.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0x3000;
            MSD = MSD >> 8;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl7 = (uint)(MidSD + 1);

            LSD = (tag.TagContent.DutyCycleLB8.Value & 0x0F);
            tag.CloTime8 = (uint)(LSD * 8192);
            MidSD = (tag.TagContent.DutyCycleLB8.Value & 0xF0) >> 4;
            MSD = tag.TagContent.DutyCycleHB1_8.Value & 0xC000;
            MSD = MSD >> 10;
            MidSD = MidSD | MSD;
            MidSD = ((MidSD + 64) * 100 / 128);
            tag.CloLvl8 = (uint)(MidSD + 1);
        }
        #region LookUp
        /// <summary>
        /// Clears the table first, so a second call does not add duplicate keys.
        /// </summary>
        private void initLookUpTable()
        {
            lookUpTable.Clear();
            lookUpTable.Add(0x33, 0x01);    // 1%       | 51
            lookUpTable.Add(0x34, 0x02);    // 2%       | 52
            lookUpTable.Add(0x35, 0x03);    // 3%       | 53
            lookUpTable.Add(0x36, 0x05);    // 5%       | 54
            lookUpTable.Add(0x37, 0x06);    // 6%       | 55
            lookUpTable.Add(0x38, 0x07);    // 7%       | 56
            lookUpTable.Add(0x39, 0x08);    // 8%       | 57
            lookUpTable.Add(0x3A, 0x0A);    // 10%      | 58
            lookUpTable.Add(0x3B, 0x0B);    // 11%      | 59
            lookUpTable.Add(0x3C, 0x0C);    // 12%      | 60
            lookUpTable.Add(0x3D, 0x0E);    // 14%      | 61
            lookUpTable.Add(0x3E, 0x0F);    // 15%      | 62
            lookUpTable.Add(0x3F, 0x10);    // 16%      | 63
            lookUpTable.Add(0x40, 0x11);    // 17%      | 64
            lookUpTable.Add(0x41, 0x13);    // 19%      | 65
            lookUpTable.Add(0x42, 0x14);    // 20%      | 66
            lookUpTable.Add(0x43, 0x15);    // 21%      | 67
            lookUpTable.Add(0x44, 0x17);    // 23%      | 68
            lookUpTable.Add(0x45, 0x18);    // 24%      | 69
            lookUpTable.Add(0x46, 0x19);    // 25%      | 70
            lookUpTable.Add(0x47, 0x1A);    // 26%      | 71
            lookUpTable.Add(0x48, 0x1C);    // 28%      | 72
            lookUpTable.Add(0x49, 0x1D);    // 29%      | 73
            lookUpTable.Add(0x4A, 0x1E);    // 30%      | 74
            lookUpTable.Add(0x4B, 0x1F);    // 31%      | 75
            lookUpTable.Add(0x4C, 0x21);    // 33%      | 76
            lookUpTable.Add(0x4D, 0x22);    // 34%      | 77
            lookUpTable.Add(0x4E, 0x23);    // 35%      | 78
            lookUpTable.Add(0x4F, 0x25);    // 37%      | 79
            lookUpTable.Add(0x50, 0x26);    // 38%      | 80
            lookUpTable.Add(0x51, 0x27);    // 39%      | 81
            lookUpTable.Add(0x52, 0x28);    // 40%      | 82
            lookUpTable.Add(0x53, 0x2A);    // 42%      | 83
            lookUpTable.Add(0x54, 0x2B);    // 43%      | 84
            lookUpTable.Add(0x55, 0x2C);    // 44%      | 85
            lookUpTable.Add(0x56, 0x2E);    // 46%      | 86
            lookUpTable.Add(0x57, 0x2F);    // 47%      | 87
            lookUpTable.Add(0x58, 0x30);    // 48%      | 88
            lookUpTable.Add(0x59, 0x31);    // 49%      | 89
            lookUpTable.Add(0x5A, 0x33);    // 51%      | 90
            lookUpTable.Add(0x5B, 0x34);    // 52%      | 91
            lookUpTable.Add(0x5C, 0x35);      // 53%      | 92
            lookUpTable.Add(0x5D, 0x37);    // 55%      | 93
            lookUpTable.Add(0x5E, 0x38);    // 56%      | 94
            lookUpTable.Add(0x5F, 0x39);    // 57%      | 95
            lookUpTable.Add(0x60, 0x3A);    // 58%      | 96
            lookUpTable.Add(0x61, 0x3C);    // 60%      | 97
            lookUpTable.Add(0x62, 0x3D);    // 61%      | 98
            lookUpTable.Add(0x63, 0x3E);    // 62%      | 99
            lookUpTable.Add(0x64, 0x3F);    // 63%      | 100
        }


        /// <summary>
        /// Clamps the level to 51..100. Every value in that range is a key, so TryGetValue finds a
        /// code, e.g. 40 becomes 51 and returns 0x01.
        /// </summary>
        private uint LUTable(uint level)
        {
            if (level > 100) level = 100;
            if (level < 51) level = 51;

            uint temp;
            try
            {
                lookUpTable.TryGetValue(level, out temp);
            }
            catch
            {
                temp = 0x3F;
                return temp;
            }

            return temp;

        }
        #endregion
    }
}
