/*
 * Byte-list helpers for tag data. Slicing clamps instead of throwing, and Copy overwrites or
 * appends. 16- and 32-bit numbers are read and appended high byte first, and hex text converts to
 * bytes and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.TFTBackend.NfcService.NfcDataTypes
{
    /// <summary>
    /// The bytes sent to and read from a tag. Multi-byte numbers are kept most significant byte first, as the tag
    /// layouts store them. ToList gives this list itself, so changes made through it land in the bytes.
    /// </summary>
    public class ByteArray : List<byte>
    {
        public ByteArray()
        {
        }

        public ByteArray(int capacity) : base(capacity)
        {
        }

        public ByteArray(IEnumerable<byte> bytes) : base(bytes)
        {
        }

        public ByteArray(byte fill, int count) : base(Enumerable.Repeat(fill, count))
        {
        }

        public List<byte> ToList() => this;

        public ByteArray Mid(int start, int count)
        {
            // Start and count are both clamped, so out-of-range requests give a shorter or empty
            // result rather than an exception. On 10 bytes, Mid(8, 5) gives bytes 8 and 9, and
            // Mid(12, 1) gives an empty array.
            start = Math.Clamp(start, 0, Count);
            return new ByteArray(GetRange(start, Math.Clamp(count, 0, Count - start)));
        }

        public ByteArray Left(int count) => Mid(0, count);

        public void Copy(int offset, ByteArray source)
        {
            // Bytes that fall inside the list overwrite it and the rest are appended. Nothing pads
            // a gap, so on a 4-byte list Copy(6, {1, 2}) puts the bytes at indices 4 and 5.
            for (int i = 0; i < source.Count; ++i)
            {
                if (offset + i < Count)
                    this[offset + i] = source[i];
                else
                    Add(source[i]);
            }
        }

        /// <summary>
        /// {0x12, 0x34} gives 0x1234. The indexer throws unless index + 1 is inside the list.
        /// </summary>
        public ushort GetUshort(int index) => (ushort)((this[index] << 8) | this[index + 1]);

        public uint GetUInt32(int index) => ((uint)this[index] << 24) | ((uint)this[index + 1] << 16) | ((uint)this[index + 2] << 8) | this[index + 3];

        public void AddUshort(ushort value)
        {
            Add((byte)(value >> 8));
            Add((byte)value);
        }

        public void AddUInt32(uint value)
        {
            Add((byte)(value >> 24));
            Add((byte)(value >> 16));
            Add((byte)(value >> 8));
            Add((byte)value);
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Dashes and spaces are removed first, so ToString's "0A-1B" form reads back. An odd
            // digit count or a non-hex character makes FromHexString throw.
            return Convert.FromHexString(hex.Replace("-", "").Replace(" ", ""));
        }

        public override string ToString() => BitConverter.ToString(ToArray());
    }
}
