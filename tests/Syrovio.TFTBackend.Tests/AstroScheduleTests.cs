using System;
using Syrovio.TFTBackend.LocationService;
using Xunit;

namespace Syrovio.TFTBackend.Tests
{
    public class AstroScheduleTests
    {
        [Fact]
        public void SunriseAndSunsetOfBerlinAtMidsummer()
        {
            // Berlin, 21 June 2024, CEST (UTC+2): sunrise about 04:43, sunset about 21:33.
            var sun = AstroBasedUtils.CalcSunrise(new DateTime(2024, 6, 21), 2, new GeographicalPosition(52.52, 13.40));

            Assert.InRange(sun.Rise, 4.55, 4.90);
            Assert.InRange(sun.Set, 21.40, 21.75);
        }

        [Fact]
        public void SunriseIsFoundWhenTheSunIsStillUpAtMidnight()
        {
            // 67 N 15 E (near Bodo), 7 July 2024, CEST (UTC+2): the sun sets at about 00:26 and rises again at about 01:43.
            var sun = AstroBasedUtils.CalcSunrise(new DateTime(2024, 7, 7), 2, new GeographicalPosition(67.0, 15.0));

            Assert.InRange(sun.Rise, 1.55, 1.90);
            Assert.InRange(sun.Set, 0.30, 0.55);
        }
    }
}
