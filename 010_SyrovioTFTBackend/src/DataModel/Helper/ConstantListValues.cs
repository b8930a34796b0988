using System;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.DataModel.Helper
{
    /// <summary>
    /// The choices the AstroDIM fade times offer: a tag value and its text "m:ss" (value 0 is OFF where a fade can be
    /// switched off). A tag value counts two seconds.
    /// </summary>
    public class ConstantListValues
    {
        private const int MaxFadeTimeValue = 255;
        private const int SecondsPerValue = 2;

        public static ConstantListValues Instance { get; } = new ConstantListValues();

        private ConstantListValues()
        {
        }

        public List<KeyValuePair<long, string>> AstroDimRangeValues() => FadeTimes(true);

        public List<KeyValuePair<long, string>> AstroDimSwitchOnRangeValues() => FadeTimes(false);

        public List<KeyValuePair<long, string>> AstroDimSwitchOffRangeValues() => FadeTimes(true);

        private static List<KeyValuePair<long, string>> FadeTimes(bool zeroIsOff)
        {
            var values = new List<KeyValuePair<long, string>>(MaxFadeTimeValue + 1);
            for (long value = 0; value <= MaxFadeTimeValue; ++value)
            {
                var time = TimeSpan.FromSeconds(value * SecondsPerValue);
                values.Add(new KeyValuePair<long, string>(value, value == 0 && zeroIsOff ? "OFF" : $"{(int)time.TotalMinutes}:{time.Seconds:00}"));
            }
            return values;
        }
    }
}
