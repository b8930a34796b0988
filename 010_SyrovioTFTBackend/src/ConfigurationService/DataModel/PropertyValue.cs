using System;

namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// Base of the value formats of a device description (Scale, Enum, ExpValues, HexBytes). IntValue is the raw
    /// value that goes to the tag; for an array value it is the array read as a number, and setting it keeps the
    /// array's length.
    /// </summary>
    public abstract class PropertyValue : IEcgPropertyValue
    {
        protected PropertyValue(ProgrammingValue value, long min, long max, long off, long dflt)
        {
            ProgrammingValue = value;
            IntMinValue = (ulong)min;
            IntMaxValue = (ulong)max;
            IntOffValue = (ulong)off;
            IntDefaultValue = (ulong)dflt;
        }

        public ProgrammingValue ProgrammingValue { get; set; }

        public ulong IntValue
        {
            get => (ulong)ProgrammingValue;
            set
            {
                if (!ProgrammingValue.IsArray)
                {
                    ProgrammingValue = new ProgrammingValue(value);
                    return;
                }
                var bytes = new byte[ProgrammingValue.Length];
                for (int i = bytes.Length - 1, shift = 0; i >= 0 && shift < 64; --i, shift += 8)
                    bytes[i] = (byte)(value >> shift);
                ProgrammingValue = new ProgrammingValue(bytes);
            }
        }

        public ulong IntMinValue { get; protected set; }

        public ulong IntMaxValue { get; protected set; }

        public ulong IntOffValue { get; protected set; }

        public ulong IntDefaultValue { get; protected set; }

        public bool BoolValue
        {
            get => IntValue != 0;
            set => IntValue = value ? 1UL : 0UL;
        }

        public override string ToString() => ProgrammingValue.ToString();
    }

    /// <summary>
    /// A number shown as (raw + Offset) * Multiplier * 10^Exponent.
    /// </summary>
    public class ScalePropertyValue : PropertyValue
    {
        public ScalePropertyValue(long offset, double multiplier, long exponent, long min, long max, long off, long dflt, long setValue)
            : base(new ProgrammingValue((ulong)setValue), min, max, off, dflt)
        {
            Offset = offset;
            Multiplier = multiplier;
            Exponent = exponent;
        }

        public long Offset { get; }

        public double Multiplier { get; }

        public long Exponent { get; }

        public double ScaledValue => ((long)IntValue + Offset) * Multiplier * Math.Pow(10, Exponent);

        public override string ToString() => ScaledValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One of a list of numbered choices.
    /// </summary>
    public class EnumPropertyValue : PropertyValue
    {
        public EnumPropertyValue(int setValue, int min, int max, int dflt)
            : base(new ProgrammingValue((ulong)setValue), min, max, min, dflt)
        {
        }
    }

    /// <summary>
    /// An index into a table of values (StartIndex, StartIndex+1, ...); ToString gives the table value.
    /// </summary>
    public class ExpPropertyValue : PropertyValue
    {
        public ExpPropertyValue(int startIndex, int min, int max, int dflt, int setValue, System.Collections.Generic.Dictionary<int, double> values)
            : base(new ProgrammingValue((ulong)setValue), min, max, min, dflt)
        {
            StartIndex = startIndex;
            Values = values;
        }

        public int StartIndex { get; }

        public System.Collections.Generic.Dictionary<int, double> Values { get; }

        public override string ToString()
        {
            return Values.TryGetValue((int)IntValue, out double value) ? value.ToString(System.Globalization.CultureInfo.InvariantCulture) : base.ToString();
        }
    }

    /// <summary>
    /// A byte array, written in the description as hex digits.
    /// </summary>
    public class HexArrayPropertyValue : PropertyValue
    {
        public HexArrayPropertyValue(string hexValue)
            : base(new ProgrammingValue(ConvertHexStringToByteArray(hexValue)), 0, 0, 0, 0)
        {
        }

        public static byte[] ConvertHexStringToByteArray(string hexValue)
        {
            var hex = (hexValue ?? "").Replace(" ", "").Replace("-", "");
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);
            if (hex.Length % 2 != 0)
                hex = "0" + hex;
            return Convert.FromHexString(hex);
        }
    }
}
