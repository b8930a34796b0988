/*
 * Holds either a number or a byte array, chosen by the constructor. A null array becomes an empty
 * one, so IsArray still tells the kind. A number is indexed big-endian over eight bytes, so the
 * indexer, Length and the byte[] conversion treat both kinds alike.
 */
using System;
using System.Linq;

namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// The raw value of a property as it stands on the tag: a number, or a byte array for array properties.
    /// Read as a number, an array gives its first eight bytes, most significant first.
    /// </summary>
    public class ProgrammingValue
    {
        public byte[] _arrayProgrammingValue;

        public ulong _numberProgrammingValue;

        public ProgrammingValue(ulong value)
        {
            _numberProgrammingValue = value;
        }

        public ProgrammingValue(byte[] value)
        {
            _arrayProgrammingValue = value ?? new byte[0];
        }

        public bool IsArray => _arrayProgrammingValue != null;

        public int Length => IsArray ? _arrayProgrammingValue.Length : sizeof(ulong);

        /// <summary>
        /// For a number, index 0 is the most significant byte; for example, 0x0102 gives the bytes
        /// 00 00 00 00 00 00 01 02.
        /// </summary>
        public byte this[int index] => IsArray ? _arrayProgrammingValue[index] : (byte)(_numberProgrammingValue >> (8 * (sizeof(ulong) - 1 - index)));

        /// <summary>
        /// An array folds its first eight bytes from left to right: {01, 02} gives 0x0102, and any
        /// bytes after the eighth are dropped.
        /// </summary>
        public ulong NumberValue => IsArray ? _arrayProgrammingValue.Take(sizeof(ulong)).Aggregate(0UL, (value, b) => (value << 8) | b) : _numberProgrammingValue;

        public static implicit operator ProgrammingValue(ulong value) => new ProgrammingValue(value);

        public static explicit operator ulong(ProgrammingValue value) => value.NumberValue;

        /// <summary>
        /// Keeps only the low 32 bits of NumberValue.
        /// </summary>
        public static explicit operator uint(ProgrammingValue value) => (uint)value.NumberValue;

        public static explicit operator byte[](ProgrammingValue value) => value.IsArray ? value._arrayProgrammingValue : Enumerable.Range(0, value.Length).Select(i => value[i]).ToArray();

        public override bool Equals(object obj)
        {
            // A number and an array never compare equal, even when they hold the same bytes.
            return obj is ProgrammingValue other && IsArray == other.IsArray
                && (IsArray ? _arrayProgrammingValue.SequenceEqual(other._arrayProgrammingValue) : _numberProgrammingValue == other._numberProgrammingValue);
        }

        /// <summary>
        /// Arrays hash by length only, which stays consistent with the sequence comparison in
        /// Equals.
        /// </summary>
        public override int GetHashCode() => IsArray ? _arrayProgrammingValue.Length : _numberProgrammingValue.GetHashCode();

        public override string ToString() => IsArray ? BitConverter.ToString(_arrayProgrammingValue).Replace("-", "") : _numberProgrammingValue.ToString();
    }
}
