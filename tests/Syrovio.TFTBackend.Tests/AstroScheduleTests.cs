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
    }
}
