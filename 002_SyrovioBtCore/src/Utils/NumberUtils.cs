/*
 * Checks the runtime type of a boxed value type to tell unsigned, integer, floating and numeric
 * values apart.
 */
namespace Syrovio.Bt.Core.Utils
{
    public static class NumberUtils
    {
        public static bool IsUnsignedInteger(System.ValueType value)
            => value is byte
            || value is ushort
            || value is uint
            || value is ulong;

        public static bool IsInteger(System.ValueType value)
            => value is sbyte
            || value is short
            || value is int
            || value is long
            || value is byte
            || value is ushort
            || value is uint
            || value is ulong;

        /// <summary>
        /// Decimal counts as floating here, so IsNumeric is true for it. Char and bool match none
        /// of these checks.
        /// </summary>
        public static bool IsFloat(System.ValueType value)
            => value is float
            || value is double
            || value is decimal;

        public static bool IsNumeric(System.ValueType value)
            => IsInteger(value) || IsFloat(value);
    }
}
