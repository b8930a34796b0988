using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrovio.TFTBackend.DataModel.Helper
{
    /// <summary>
    /// The texts that screens and reports show for the tag values of times, rates, colours and start-up behaviour.
    /// Fade and hold times of the AstroDIM, StepDIM and presence features count two seconds a value and read "m:ss"
    /// (value 0 is OFF where the fade can be switched off). DALI fade times and rates are those of IEC 62386-102, in
    /// seconds and steps per second; touch-dim fade times are DALI fade times. Touch-dim hold times read in seconds
    /// (list 1: one second a value, list 2: one minute a value), with 255 for no end (""). Colours are colour
    /// temperatures in mirek, shown in kelvin, with 0 for "keep the colour" ("").
    /// </summary>
    public class ConstantListValues
    {
        private const int MaxTimeValue = 255;
        private const int SecondsPerTimeValue = 2;
        private const int EndlessHoldTime = 255;
        private const int MaxMirek = 1000;

        private static readonly double[] DaliFadeTimeSeconds = { 0, 0.7, 1.0, 1.4, 2.0, 2.8, 4.0, 5.7, 8.0, 11.3, 16.0, 22.6, 32.0, 45.3, 64.0, 90.5 };
        private static readonly double[] DaliFadeRateStepsPerSecond = { 0, 358, 253, 179, 127, 89.4, 63.3, 44.7, 31.6, 22.4, 15.8, 11.2, 7.9, 5.6, 4.0, 2.8 };

        public static ConstantListValues Instance { get; } = new ConstantListValues();

        private ConstantListValues()
        {
            DaliFadeTimes = Table(DaliFadeTimeSeconds.Length, v => DaliFadeTimeSeconds[v].ToString(CultureInfo.InvariantCulture));
            DaliFadeRates = Table(DaliFadeRateStepsPerSecond.Length, v => DaliFadeRateStepsPerSecond[v].ToString(CultureInfo.InvariantCulture)).Skip(1).ToList();
            FadeTimeRangeValues = Table(MaxTimeValue + 1, v => MinutesSeconds(v, true));
            SwitchOnFadeTimes = Table(MaxTimeValue + 1, v => MinutesSeconds(v, false));
            TouchDimFadeTimes = DaliFadeTimes;
            TouchDimHoldTimes1RangeValues = Table(MaxTimeValue + 1, v => v == EndlessHoldTime ? "" : v.ToString(CultureInfo.InvariantCulture));
            TouchDimHoldTimes2RangeValues = Table(MaxTimeValue + 1, v => v == EndlessHoldTime ? "" : (v * 60).ToString(CultureInfo.InvariantCulture));
            TouchDimColorRangeValues = Table(MaxMirek + 1, v => v == 0 ? "" : (1000000 / v) + " K");
            TouchDimStartupBehaviourValues = new List<KeyValuePair<long, string>>
            {
                new KeyValuePair<long, string>(0, "Off"),
                new KeyValuePair<long, string>(1, "On"),
                new KeyValuePair<long, string>(2, "Last level")
            };
        }

        public List<KeyValuePair<long, string>> DaliFadeTimes { get; }
        public List<KeyValuePair<long, string>> DaliFadeRates { get; }
        public List<KeyValuePair<long, string>> FadeTimeRangeValues { get; }
        public List<KeyValuePair<long, string>> SwitchOnFadeTimes { get; }
        public List<KeyValuePair<long, string>> TouchDimFadeTimes { get; }
        public List<KeyValuePair<long, string>> TouchDimHoldTimes1RangeValues { get; }
        public List<KeyValuePair<long, string>> TouchDimHoldTimes2RangeValues { get; }
        public List<KeyValuePair<long, string>> TouchDimColorRangeValues { get; }
        public List<KeyValuePair<long, string>> TouchDimStartupBehaviourValues { get; }

        public List<KeyValuePair<int, string>> AstroDimRangeValues()
        {
            return Enumerable.Range(0, MaxTimeValue + 1).Select(v => new KeyValuePair<int, string>(v, MinutesSeconds(v, true))).ToList();
        }

        public List<KeyValuePair<decimal, string>> AstroDimSwitchOnRangeValues()
        {
            return Enumerable.Range(0, MaxTimeValue + 1).Select(v => new KeyValuePair<decimal, string>(v, MinutesSeconds(v, false))).ToList();
        }

        public List<KeyValuePair<decimal, string>> AstroDimSwitchOffRangeValues()
        {
            return Enumerable.Range(0, MaxTimeValue + 1).Select(v => new KeyValuePair<decimal, string>(v, MinutesSeconds(v, true))).ToList();
        }

        private static List<KeyValuePair<long, string>> Table(int count, Func<int, string> text)
        {
            return Enumerable.Range(0, count).Select(v => new KeyValuePair<long, string>(v, text(v))).ToList();
        }

        private static string MinutesSeconds(int value, bool zeroIsOff)
        {
            if (value == 0 && zeroIsOff)
                return "OFF";
            var time = TimeSpan.FromSeconds(value * SecondsPerTimeValue);
            return $"{(int)time.TotalMinutes}:{time.Seconds:00}";
        }
    }
}
