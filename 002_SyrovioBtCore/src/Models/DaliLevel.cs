/*
 * Converts between a one-byte DALI light level and a percentage on a logarithmic curve, where 0
 * means off and 255 maps to NaN. The struct only wraps the byte: instances come from FromPercent
 * or FromDaliValue, and Percent converts back.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;

namespace Syrovio.Bt.Core.Models
{
    /// <summary>
    /// Level Value Conversion type.
    /// 
    /// For Light (value between 0.1 to 100 Percent)
    /// Percent = 10 ^ (((Value - 1) / (254 / 3)) - 1); //84.33333333333333
    /// 
    /// </summary>  
    public struct DaliLevel
    {
        private readonly byte _value;

        private DaliLevel(byte daliValue = 0)
        {
            _value = daliValue;
        }
        
        private const double DaliDevisor = 84.33333333333333;

        public byte DaliValue => _value;
        
        /// <summary>
        /// Gets the ECG value.
        /// </summary>
        /// <returns>The ECG value.</returns>
        public double Percent
        {
            get
            {
                switch (_value)
                {
                    case byte.MaxValue: // Fader Unavailable
                        return double.NaN;
                    case 0: // OFF
                        return 0;
                    default:
                        // Example: 1 gives 10^(0 - 1) = 0.1 %, and 254 gives 10^(253 / 84.333 - 1)
                        // = 10^2 = 100 %.
                        return Math.Pow(10, ((_value - 1) / DaliDevisor) - 1);
                }
            }
        }

        public static DaliLevel FromPercent(double percent)
        {
            if (percent == 0)
            {
                return new DaliLevel(0);
            }
            
            byte value = byte.MaxValue; // Fader Unavailable
            if (!double.IsNaN(percent))
            {
                // Because of the clamping, negative input ends as 0 (off) and anything above 100
                // ends as 254, so 255 comes only from NaN.
                percent = Math.Max(0, percent);
                percent = Math.Min(100, percent);
                // This is the inverse of Percent, rounded. 100 % gives (2 + 1) * 84.333 + 1 = 254.
                // A very small value such as 0.05 % computes to about -24 and is raised to 1, the
                // lowest lit level.
                value = percent.Equals(0)
                    ? Convert.ToByte(0)
                    : Convert.ToByte(Math.Max(1, Math.Round((Math.Log10(percent) + 1) * DaliDevisor + 1)));
            }

            return new DaliLevel(value);
        }

        public static DaliLevel FromDaliValue(byte daliValue = 0)
        {
            return new DaliLevel(daliValue);
        }
    }
}
