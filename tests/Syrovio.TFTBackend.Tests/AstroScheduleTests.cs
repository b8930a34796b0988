/*
 * Tests the sun-time calculation and the astro-dimming schedule built on it. The first two tests
 * call AstroBasedUtils.CalcSunrise with a date, a UTC offset in hours and a position, then check
 * Rise and Set as fractional hours of local time. The third test stores a description of the
 * Astro-2 properties, selects that device's configuration and publishes a properties-read event.
 * It then resolves IAstroDimFeature from the IoC container and checks the schedule's steps against
 * the description's defaults.
 */
using System;
using System.Linq;
using MvvmCross;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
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

            // Hours are doubles, so 4.55 to 4.90 is 04:33 to 04:54, and 21.40 to 21.75 is 21:24 to
            // 21:45.
            Assert.InRange(sun.Rise, 4.55, 4.90);
            Assert.InRange(sun.Set, 21.40, 21.75);
        }

        [Fact]
        public void SunriseIsFoundWhenTheSunIsStillUpAtMidnight()
        {
            // 67 N 15 E (near Bodo), 7 July 2024, CEST (UTC+2): the sun sets at about 00:26 and rises again at about 01:43.
            var sun = AstroBasedUtils.CalcSunrise(new DateTime(2024, 7, 7), 2, new GeographicalPosition(67.0, 15.0));

            // Set is below Rise here: 0.30 to 0.55 is 00:18 to 00:33, the sunset just after
            // midnight, and 1.55 to 1.90 is 01:33 to 01:54.
            Assert.InRange(sun.Rise, 1.55, 1.90);
            Assert.InRange(sun.Set, 0.30, 0.55);
        }

        [Fact]
        public void AstroScheduleOfMadridCentresOnItsVirtualMidnight()
        {
            using var backend = new Backend();
            var manager = new FeatureManager();
            // The defaults are enable 1, sub-mode 1, start 60 minutes and durations 120, 60 and 30
            // minutes, all in bank 0 and one after another by byte offset.
            backend.Store("astro.xml", DeviceDescriptions.Xml(2, 1,
                DeviceDescriptions.Value("Astro-2:Control-AstroEnable", 0, 0, 1, dflt: 1),
                DeviceDescriptions.Value("Astro-2:Control-AstroDimSubMode", 0, 1, 1, dflt: 1),
                DeviceDescriptions.Value("Astro-2:DimStartTime", 0, 2, 2, dflt: 60),
                DeviceDescriptions.Value("Astro-2:DimDuration1", 0, 4, 2, dflt: 120),
                DeviceDescriptions.Value("Astro-2:DimDuration2", 0, 6, 2, dflt: 60),
                DeviceDescriptions.Value("Astro-2:DimDuration3", 0, 8, 2, dflt: 30)));
            // The selector's 2 and 1 match the fwMajor and hwMajor given to Xml, and Gtin matches
            // the description, so this device is found.
            backend.Configuration.SelectConfiguration(backend.Persistence.GetDeviceConfiguration(
                backend.Persistence.SelectDevice(new BaseTypes.EcgSelector(DeviceDescriptions.Gtin, 2, 1)).Result));
            backend.Messenger.Publish(new Messaging.Events.OnConfigurationPropertiesReadEvent(this));
            var astroDim = Mvx.IoCProvider.Resolve<IAstroDimFeature>();

            // Madrid (3.7 W) keeps UTC+1, so the middle of its nights lies about 75 minutes after midnight.
            astroDim.Location = EcgLocation.Locations.Single(l => l.Name == "Madrid");
            // Traced for a midnight at 01:15: Element2 is 00:15, Element3 is 02:15, Element4 is
            // 03:15 and Element5 is 03:45.
            var schedule = astroDim.GetAstroBasedReferenceScheduleTime();

            Assert.Equal(AstroDimMode.AstroBased, astroDim.AstroDimMode);
            // The virtual midnight falls after 00:00, so it lies on the next calendar day; 65 to
            // 85 minutes is 01:05 to 01:25.
            Assert.Equal(DateTime.Today.AddDays(1), schedule.Element1.Date);
            Assert.InRange(schedule.Element1.TimeOfDay, TimeSpan.FromMinutes(65), TimeSpan.FromMinutes(85));
            Assert.Equal(schedule.Element1.AddMinutes(-60), schedule.Element2);
            Assert.Equal(schedule.Element2.AddMinutes(120), schedule.Element3);
            Assert.Equal(schedule.Element3.AddMinutes(60), schedule.Element4);
            Assert.Equal(schedule.Element4.AddMinutes(30), schedule.Element5);
        }
    }
}
