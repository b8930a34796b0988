/*
 * Gives the bit width of byte, ushort, uint and ulong and sets one bit in such a value, bounding
 * the bit index by that width.
 */
using System;

namespace Syrovio.Bt.Core.Utils
{
    public static class BitUtils2
    {
        public static byte GetSizeType<T>(T numberType)
        {
            if (numberType is byte)
            {
                return 8;
            }
            else if (numberType is ushort)
            {
                return 16;
            }
            else if (numberType is uint)
            {
                return 32;
            }
            else if (numberType is ulong)
            {
                return 64;
            }
            throw new ArgumentException("Unknown unsigned numeric type");
        }

        public static T SetBit2<T>(T data, int bitIndex) where T : struct, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable
        {
            if (NumberUtils.IsUnsignedInteger(data))
            {
                // Checked before shifting, since a ulong shift count wraps modulo 64; any index
                // out of range returns the value unchanged.
                if (bitIndex >= 0 && bitIndex < GetSizeType(data))
                {
                    // Byte 0x01 with index 3 becomes 0x09, which always fits back into T.
                    var value = Convert.ToUInt64(data) | (1UL << bitIndex);
                    return (T)Convert.ChangeType(value, typeof(T));
                }
                return data;
            }
            throw new ArgumentException(string.Format("Type '{0}' is not valid (Need Unsigned Integer).", typeof(T)));
        }
    }
}
