/*
 * Checks a memory area whose last two bytes hold a stored CRC. The data constructor reads that
 * stored value and computes CRC-16 over all the bytes before it, using polynomial 0x1021, start
 * value 0xFFFF, most significant bit first and no final XOR. It logs an error when the two values
 * differ.
 */
using System;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc2
{
    public class CrcValidator
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger();

        public ushort Crc { get; }
        public ushort CalculatedCrc { get; set; }

        public bool CrcIsCorrect => Crc == CalculatedCrc;

        /// <summary>
        /// Starts with unequal values, so a validator built without data reports CrcIsCorrect as
        /// false.
        /// </summary>
        public CrcValidator()
        {
            Crc = 0x00;
            CalculatedCrc = 0x01;
        }

        public CrcValidator(ByteArray data)
        {
            // With fewer than two bytes nothing is computed, and both properties keep their
            // default 0, so CrcIsCorrect is true.
            if (data.Count >= 2)
            {
                Crc = data.GetUshort(data.Count - 2);
                CalculatedCrc = CalcCrc16CcittFalse(data, data.Count - 2);
                if (!CrcIsCorrect)
                    log.Error($"Memory area with invalid CRC. Crc=0x{Crc:X4} expected CRC={CalculatedCrc:X4}");
            }
        }


        /// <summary>
        /// Processes one byte per pass: the top CRC byte XORed with the data byte is run through
        /// eight polynomial steps and folded back into the CRC shifted left by 8. Reads data[0] to
        /// data[len-1]; a len of 0 returns 0xFFFF.
        /// </summary>
        public static ushort CalcCrc16CcittFalse(ByteArray data, int len)
        {
            const UInt16 wPoly = 0x1021;
            const UInt16 initVal = 0xFFFF;
            UInt16 rgi, cjj;
            UInt16 result = 0;
            UInt16 dataIndex = 0;
            UInt16 crc = initVal;

            for (rgi = 0; rgi < len; rgi++)
            {
                UInt16 temp = (UInt16)(0xff & data[dataIndex]);
                result = (UInt16)((crc >> 8) ^ temp);
                UInt16 work = (UInt16)(result << 8);

                for (cjj = 0; cjj < 8; cjj++)
                {
                    if ((work & 0x8000) != 0)
                    {
                        work = (UInt16)((work << 1) ^ wPoly);
                    }
                    else
                    {
                        work <<= 1;
                    }
                }
                crc = (UInt16)((crc << 8) ^ work);
                dataIndex++;
            }

            return crc;
        }
    }
}
