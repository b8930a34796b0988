/*
 * Wraps one DALI arc-power byte and converts it to and from a percentage on a logarithmic curve. 0
 * means off, 1 to 254 span 0.1% to 100% over three powers of ten, and 255 maps to NaN both ways.
 */
using System;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    public struct DaliLevel
    {
        /// <summary>
        /// Equals 253/3, so the 253 steps from 1 to 254 cover three decades.
        /// </summary>
        private const double DaliDevisor = 84.333333333333333333;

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

                // Example: 254 gives 253/84.333 - 1 = 2, so 10^2 = 100%; 1 gives 10^-1 = 0.1%.
                return (_value == 0)
                    ? (double) 0x0
                    : Math.Pow(10, ((double) _value - 1)/DaliDevisor - 1);
            }
        }

        public static DaliLevel FromPercent(double percent)
        {
            if (0 == percent)
            {
                return new DaliLevel(0);
            }

            byte daliValue = 0xFF;
            if (!double.IsNaN(percent))
            {
                percent = Math.Max(0, percent);
                percent = Math.Min(100, percent);
                // Inverse of Percent: 100 gives (2 + 1) * 84.333 + 1 = 254. Tiny values such as
                // 0.05 round below 1 and are lifted to 1, so any positive percent stays on, while
                // negatives clamp to 0.
                daliValue = percent.Equals(0)
                    ? Convert.ToByte(0)
                    : Convert.ToByte(Math.Max(1, Math.Round((Math.Log10(percent) + 1)*DaliDevisor + 1)));
            }

            return new DaliLevel(daliValue);
        }
    }
}
