using System.Linq;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Helper utility class, provides methods for bit set/reset/toggle and so on.
    /// </summary>
    public static class BitUtils
    {
        /// <summary>
        /// Sets (i.e. 1) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <param name="bitIndex">The bit index  of data to change.</param>
        /// <returns></returns>
        public static byte SetBit(this byte data, byte bitIndex)
        {
            if (bitIndex < 8)
            {
                data |= (byte)(1 << bitIndex);
            }
            return data;
        }

        /// <summary>
        /// Sets (i.e. 1) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <param name="bitIndex">The bit index  of data to change.</param>
        /// <returns></returns>
        public static uint SetBit(this uint data, byte bitIndex)
        {
            if (bitIndex < 32)
            {
                data |= 1u << bitIndex;
            }
            return data;
        }

        /// <summary>
        /// Resets (i.e. 0) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <param name="bitIndex">The bit index of data to change.</param>
        /// <returns></returns>
        public static byte ResetBit(this byte data, byte bitIndex)
        {
            if (bitIndex < 8)
            {
                data &= (byte)~(1 << bitIndex);
            }
            return data;
        }

        /// <summary>
        /// Resets (i.e. 0) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <param name="bitIndex">The bit index of data to change.</param>
        /// <returns></returns>
        public static uint ResetBit(this uint data, byte bitIndex)
        {
            if (bitIndex < 32)
            {
                data &= (uint)~(1 << bitIndex);
            }
            return data;
        }

        /// <summary>
        /// Sets (i.e. from 0 to 1, and from 1 to 0) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <paramref bitIndex>The bit index of data to change.</paramref>
        /// <returns></returns>
        public static byte ToggleBit(byte data, byte bitIndex)
        {
            if (bitIndex < 8)
            {
                data ^= (byte)(1 << bitIndex);
            }
            return data;
        }

        /// <summary>
        /// Sets (i.e. from 0 to 1, and from 1 to 0) the bit at specified index and result a new data.
        /// </summary>
        /// <param name="data">Data that should be changed.</param>
        /// <paramref bitIndex>The bit index of data to change.</paramref>
        /// <returns></returns>
        public static uint ToggleBit(uint data, byte bitIndex)
        {
            if (bitIndex < 32)
            {
                data ^= (uint)(1 << bitIndex);
            }
            return data;
        }

        /// <summary>
        /// Determines whether the specified data is set on the specified data. (Set represents a 1 bit)
        /// </summary>
        /// <param name="data">Data that should be tested.</param>
        /// <paramref bitIndex>The bitIndex to check the data.</paramref>
        /// <returns>True if the bit is set on the specified data; otherwise false/returns>
        public static bool IsBitSet(this byte data, byte bitIndex)
        {
            return (bitIndex < 8) && ((data & (1 << bitIndex)) != 0);
        }

        /// <summary>
        /// Determines whether the specified data is set on the specified data. (Set represents a 1 bit)
        /// </summary>
        /// <param name="data">Data that should be tested.</param>
        /// <paramref bitIndex>The bitIndex to check the data.</paramref>
        /// <returns>True if the bit is set on the specified data; otherwise false/returns>
        public static bool IsBitSet(this uint data, byte bitIndex)
        {
            return (bitIndex < 32) && ((data & (1 << bitIndex)) != 0);
        }

        /// <summary>
        /// Calculates the number of 1 bits in a binary value (on uint)
        /// </summary>
        /// <param name="data">Data that should be calculated</param>
        /// <returns>Number of 1 in the binary of data</returns>
        public static int BitCounter(this uint data)
        {
            int counter = 0;
            for (int i = 0; i < 32; i++)
            {
                if ((data & 0x01) == 0x01)
                    counter++;
                data >>= 1;
            }

            return counter;
        }

        /// <summary>
        /// Calculates the number of 1 bits in a binary value (on ulong)
        /// </summary>
        /// <param name="data">Data that should be calculated</param>
        /// <returns>Number of 1 in the binary of data</returns>
        public static int BitCounter(this ulong data)
        {
            int counter = 0;
            for (int i = 0; i < 64; i++)
            {
                if ((data & 0x01) == 0x01)
                    counter++;
                data >>= 1;
            }

            return counter;
        }

        /// <summary>
        /// Generates a bit mask from number of bits
        /// </summary>
        /// <param name="nrBits">Bits' number</param>
        /// <returns>Created bitmask</returns>
        public static byte GenerateBitmask(byte nrBits)
        {
            //Compile bitmask for bit extraction
            byte mask = 0;
            for (byte i = 8, runner = nrBits; (runner > 0) && (runner <= i); runner--)
            {
                mask |= (byte)(1 + (mask << 1));
            }

            return mask;
        }

        /// <summary>
        /// Generates a bit mask from number of bits for 32bit numbers
        /// </summary>
        /// <param name="nrBits">Bits' number</param>
        /// <returns>Created bitmask</returns>
        public static uint GenerateBitmask32(int nrBits)
        {
            //Compile bitmask for bit extraction
            uint mask = 0;
            byte i = 32;
            for (int runner = nrBits; (runner > 0) && (runner <= i); runner--)
            {
                mask |= (uint)(1 + (mask << 1));
            }

            return mask;
        }

        /// <summary>
        /// Get multiple bits from a byte
        /// </summary>
        /// <param name="data">Data to recover the bits from</param>
        /// <param name="bitPos">Position of the first bit</param>
        /// <param name="bitNr">Number of desired bits</param>
        /// <returns>Desired bits from position bitPos till bitPos+bitNr, other bits are 0</returns>
        public static byte GetMultiBit(this byte data, byte bitPos, byte bitNr)
        {
            byte mask = GenerateBitmask(bitNr);
            return (byte)((data >> bitPos) & mask);
        }

        /// <summary>
        /// Set multiple bits in a byte
        /// </summary>
        /// <param name="data">Data to manipulate the bits from</param>
        /// <param name="value">Bits' desired values, remaining bits are cut</param>
        /// <param name="bitPos">Position of the first bit</param>
        /// <param name="bitNr">Number of desired bits</param>
        /// <returns>Manipulated byte</returns>
        public static byte SetMultiBit(this byte data, byte value, byte bitPos, byte bitNr)
        {
            //Create mask
            byte mask = GenerateBitmask(bitNr);

            //Clear area
            data &= (byte)~(mask << bitPos);

            //Set new value
            data |= (byte)((value & mask) << bitPos);
            return data;
        }
    }
}
