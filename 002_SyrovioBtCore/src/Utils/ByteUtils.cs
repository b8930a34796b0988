/*
 * Turns primitive values into short byte arrays for device messages. Each scalar overload takes
 * the BitConverter bytes in the machine's byte order, pads them with zeros to eight, and keeps the
 * first arraySize of them, capped at eight. Boolean arrays become one byte per element instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.Bt.Core.Utils
{
    public static class ByteUtils
    {
        /// <summary>
        /// convert data bool to byte array
        /// </summary>
        public static byte[] ToBytes(this bool data, int arraySize)
        {
            var max_size = 8;
            // Sizes above eight are cut to eight; zero or negative sizes make Take return an empty
            // array.
            var size = arraySize > max_size ? max_size : arraySize;
            // BitConverter gives one byte for a bool, 1 for true and 0 for false.
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();
        }

        /// <summary>
        /// convert data char to byte array
        /// </summary>
        public static byte[] ToBytes(this char data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            // A char yields its two UTF-16 code unit bytes, so sizes beyond two are zero padding.
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();
        }

        /// <summary>
        /// convert data byte to byte array
        /// </summary>
        public static byte[] ToBytes(this byte data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            // The byte is widened to short, giving the value and a zero byte before padding.
            return BitConverter.GetBytes((short)data).Concat(new byte[max_size]).Take(size).ToArray();

        }

        /// <summary>
        /// convert data short to byte array
        /// </summary>
        public static byte[] ToBytes(this short data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            // Padding is zeros, not sign copies: short -1 with size 4 gives FF FF 00 00.
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();

        }


        /// <summary>
        /// convert data ushort to byte array
        /// </summary>
        public static byte[] ToBytes(this ushort data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();

        }

        /// <summary>
        /// convert data int to byte array
        /// </summary>
        public static byte[] ToBytes(this int data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            // On a little-endian machine 0x01020304 with size 6 gives 04 03 02 01 00 00, and size
            // 2 keeps only 04 03, dropping the high bytes.
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();

        }

        /// <summary>
        /// convert data uint to byte array
        /// </summary>
        public static byte[] ToBytes(this uint data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();

        }

        /// <summary>
        /// convert data long to byte array
        /// </summary>
        public static byte[] ToBytes(this long data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();

        }

        /// <summary>
        /// convert data ulong to byte array
        /// </summary>
        public static byte[] ToBytes(this ulong data, int arraySize)
        {
            var max_size = 8;
            var size = arraySize > max_size ? max_size : arraySize;
            // A ulong already has eight bytes, so the padding is never reached and size only
            // truncates.
            return BitConverter.GetBytes(data).Concat(new byte[max_size]).Take(size).ToArray();
        }

        /// <summary>
        /// convert data bool[] to byte[]
        /// </summary>
        public static byte[] ToBytes(this bool[] data)
        {
            var resultBuffer = new List<byte>();
            // A null array gives an empty array rather than throwing.
            if (data == null)
            {
                return resultBuffer.ToArray();
            }

            foreach (var itemData in data)
            {
                // Each flag takes a whole byte, not a bit: true, false, true becomes 01 00 01.
                byte byteValue = itemData ? (byte)1 : (byte)0;
                resultBuffer.Add(byteValue);
            }

            return resultBuffer.ToArray();
        }
    }
}
