using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
    /// <summary>
    /// Represents a dali level. It describes the value of a lamp between 0 and 100%.
    /// </summary>
    public struct DaliLevel
    {
        private const double DaliDevisor = 84.3333333333333333;
        private readonly byte _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DaliLevel"/> struct.
        /// </summary>
        /// <param name="daliValue">The direct dali value byte.</param>
        private DaliLevel(byte daliValue = 0)
        {
            this._value = daliValue;
        }

        /// <summary>
        /// Creates a new DaliLevel from a dali value.
        /// </summary>
        /// <param name="daliValue">The dali value.</param>
        /// <returns>The created DaliLevel.</returns>
        public static DaliLevel FromDaliValue(byte daliValue = 0)
        {
            return new DaliLevel(daliValue);
        }

        /// <summary>
        /// Gets the dali level byte.
        /// </summary>
        public byte DaliValue => _value;

        /// <summary>
        /// Gets the level between 0-100 percent or NaN.
        /// </summary>
        public double Percent
        {
            get
            {
                if (_value == 255)
                {
                    return double.NaN;
                }

                if (_value == 0)
                {
                    return 0;
                }

                return Math.Pow(10d, (_value - 1) / DaliDevisor - 1.0d);
            }
        }

        /// <summary>
        /// Creates a new DaliLevel from a given percent value.
        /// </summary>
        /// <param name="percent">The percent value between 0-100 or NaN.</param>
        /// <returns>The created DaliLevel.</returns>
        public static DaliLevel FromPercent(double percent)
        {
            if(percent == 0)
            {
                return new DaliLevel(0);
            }

            byte daliValue = 255;

            if (!double.IsNaN(percent))
            {
                percent = Math.Max(0, percent);
                percent = Math.Min(100, percent);

                daliValue = percent.Equals(0)
                    ? Convert.ToByte(0)
                    : Convert.ToByte(Math.Max(1d, Math.Round((Math.Log10(percent) + 1.0d)*DaliDevisor + 1,0)));
            }

            return new DaliLevel(daliValue);
        }
    }
}
