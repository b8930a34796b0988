/*
 * Plain data holder that pairs an error id with a timestamp, output level, time-scale value,
 * operating time and a today flag.
 */
using System;

namespace Syrovio.TFTBackend.LocationService
{
    public class ErrorValidationValue
    {
        public int ErrorId { get; set; }

        public bool IsTodaysValue { get; set; }

        public double OutputLevel { get; set; }

        public double ScaleValueOfTime { get; set; }
        public double OperatingTime { get; set; }
        public DateTime Value { get; set; }

    }
}
