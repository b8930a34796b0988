/*
 * Holds a light level as one byte and converts it to and from a percentage on a logarithmic scale.
 * Byte 0 is 0%, 1 is 0.1% and 254 is 100%, while 255 has no percentage and reads as NaN.
 * FromPercent inverts Percent, clamping its input to 0–100 and rounding.
 */
using System;

namespace Syrovio.Xamarin.Core.Models
{
    /// <summary>
    /// As specified in section 8.2.15 "Power Levels" in the IEC/EN 62386-102 Ed 2.0 documentation
    /// </summary>
    public struct DaliLevel
    {
        private const double DaliDevisor = 84.33333333333333;
        private readonly byte _value;

        private DaliLevel(byte daliValue = 0)
        {
            _value = daliValue;
        }

        public static DaliLevel FromDaliValue(byte daliValue = 0)
        {
            return new DaliLevel(daliValue);
        }

        public byte DaliValue => _value;

        public double Percent
        {
            get
            {
                if (_value == 255)
                {
                    return Double.NaN;
                }
                // Example: 128 gives 10^(127/84.33 − 1) ≈ 3.2%.
                return _value == 0 ? 0 : Math.Pow(10, (_value - 1) / DaliDevisor - 1);
            }
        }

        public static DaliLevel FromPercent(double percent)
        {
            // Zero returns level 0 directly; NaN falls through to 255.
            if (percent == 0) 
            {
                return new DaliLevel(0);
            }
            byte value = 255;
            if (!Double.IsNaN(percent))
            {
                percent = Math.Max(0.0, percent);
                percent = Math.Min(100.0, percent);
                // Example: 50% gives (log10 50 + 1) × 84.33 + 1 ≈ 228.6, which rounds to 229.
                value = percent.Equals(0.0) ? Convert.ToByte(0) : Convert.ToByte(Math.Max(1.0, Math.Round((Math.Log10(percent) + 1) * DaliDevisor + 1)));
            }
            return new DaliLevel(value);
        }
    }
}
