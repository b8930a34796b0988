/*
 * Exposes a device's astro dimming settings as typed properties over mapped ECG property values,
 * and turns them into daily schedules of DateTime points. After a configuration change, Init
 * builds fresh level and duration holders. After properties are read, the Update methods copy the
 * current, min, max and off values into those holders, so OnConfigurationChange must run before
 * OnConfigurationPropertiesRead. The schedule builders anchor the start time and durations either
 * at calendar midnight or at a virtual midnight shifted by a yearly sun average for the cached
 * Location. UpdateDimDurationToDataModel converts such a timeline back into minutes and publishes
 * a change event, and edits to DimmingLevels flow back through its Changed handler.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.LocationService;
using static Syrovio.TFTBackend.LocationService.EcgLocation;
using Syrovio.TFTBackend.Messaging.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.TFTBackend.DataModel.Feature
{
    public class AstroDimFeature : FeatureImpl, IAstroDimFeature
    {
        /// <summary>
        /// Each field is bound by its attribute to a named ECG property; most also carry a second
        /// name passed as the attribute's third argument.
        /// </summary>
        [EcgMapping("Astro-2:StartupFadeTime", true, "Astro-1:StartupFadeTime")]
        private IEcgPropertyValue _switchOnFadeTimeProperty;
        [EcgMapping("Astro-2:SwitchOFFFadeTime", true, "Astro-1:SwitchOFFFadeTime")]
        private IEcgPropertyValue _switchOffFadeTimeProperty;
        [EcgMapping("Astro-2:AstroDIMFadeTime", true, "Astro-1:AstroDIMFadeTime")]
        private IEcgPropertyValue _astroDimFadeTimeProperty;
        [EcgMapping("Astro-2:NominalLevel", true, "Astro-1:NominalLevel")]
        private IEcgPropertyValue _astroDimNominalLevel;
        [EcgMapping("Astro-2:DimStartTime", true, "Astro-1:DimStartTime")]
        private IEcgPropertyValue _astroDimStartTime;
        [EcgMapping("Astro-2:Control-AstroDimSubMode", true)]
        private IEcgPropertyValue _astroDimMode;
        /// <summary>
        /// Bound by name alone, with no second name; only its min and max values are read, by
        /// MaxDimmingRange and MinDimmingRange.
        /// </summary>
        [EcgMapping("RatedDimmingRange", false)]
        private IEcgPropertyValue _ratedDimmingRange;
        [EcgMapping("Astro-2:Latitude", true, "Astro-1:Latitude")]
        private IEcgPropertyValue _latitude;
        [EcgMapping("Astro-2:Longitude", true, "Astro-1:Longitude")]
        private IEcgPropertyValue _longitude;
        [EcgMapping("Astro-2:UTCTimeShift", true, "Astro-1:UTCTimeShift")]
        private IEcgPropertyValue _utcTimeShift;
        [EcgMapping("Astro-2:DimDuration1", true, "Astro-1:DimDuration1")]
        private IEcgPropertyValue _astroDimDuration1;
        [EcgMapping("Astro-2:DimDuration2", true, "Astro-1:DimDuration2")]
        private IEcgPropertyValue _astroDimDuration2;
        [EcgMapping("Astro-2:DimDuration3", true, "Astro-1:DimDuration3")]
        private IEcgPropertyValue _astroDimDuration3;
        [EcgMapping("Astro-2:DimLevel1", true, "Astro-1:DimLevel1")]
        private IEcgPropertyValue _astroDimLevel1;
        [EcgMapping("Astro-2:DimLevel2", true, "Astro-1:DimLevel2")]
        private IEcgPropertyValue _astroDimLevel2;
        [EcgMapping("Astro-2:DimLevel3", true, "Astro-1:DimLevel3")]
        private IEcgPropertyValue _astroDimLevel3;
        [EcgMapping("Astro-2:DimLevel4", true, "Astro-1:DimLevel4")]
        private IEcgPropertyValue _astroDimLevel4;

        /// <summary>
        /// Backing cache for Location; null means the next read rebuilds it from Latitude,
        /// Longitude and the UTC shift.
        /// </summary>
        private Location location;

        /// <summary>
        /// The getters here cast through uint, keeping only the low 32 bits as a non-negative long;
        /// the setters widen back to ulong before writing.
        /// </summary>
        public long SwitchOnFadeTime
        {
            get => (uint)_switchOnFadeTimeProperty.IntValue;
            set => _switchOnFadeTimeProperty.IntValue = (ulong)value;
        }
        public long SwitchOffFadeTime
        {
            get => (uint)_switchOffFadeTimeProperty.IntValue;
            set => _switchOffFadeTimeProperty.IntValue = (ulong)value;
        }
        public long AstroDimFadeTime
        {
            get => (uint)_astroDimFadeTimeProperty.IntValue;
            set => _astroDimFadeTimeProperty.IntValue = (ulong)value;
        }
        public long NominalLevel
        {
            get => (uint)_astroDimNominalLevel.IntValue;
            set => _astroDimNominalLevel.IntValue = (ulong)value;
        }
        public long DimStartTime
        {
            get => (uint)_astroDimStartTime.IntValue;
            set => _astroDimStartTime.IntValue = (ulong)value;
        }
        /// <summary>
        /// Reads the raw integer as the enum, so the mode is only as valid as the stored number.
        /// </summary>
        public AstroDimMode AstroDimMode
        {
            get => (AstroDimMode)_astroDimMode.IntValue;
            set => _astroDimMode.IntValue = (uint)value;
        }
        public long MaxDimmingRange => (uint)_ratedDimmingRange.IntMaxValue;
        public long MinDimmingRange => (uint)_ratedDimmingRange.IntMinValue;
        /// <summary>
        /// Latitude and Longitude go through ProgrammingValue rather than IntValue;
        /// Convert.ToUInt64 throws OverflowException for a negative value.
        /// </summary>
        public long Latitude
        {
            get => (uint)_latitude.ProgrammingValue;
            set => _latitude.ProgrammingValue = (ProgrammingValue)Convert.ToUInt64(value);
        }
        public long Longitude
        {
            get => (uint)_longitude.ProgrammingValue;
            set => _longitude.ProgrammingValue = (ProgrammingValue)Convert.ToUInt64(value);
        }
        /// <summary>
        /// The setter casts to uint, dropping any fraction: setting 2.5 stores 2.
        /// </summary>
        public double UtcTimeShift
        {
            get => _utcTimeShift.IntValue;
            set => _utcTimeShift.IntValue = (uint)value;
        }
        protected override string EnabledPropertyMappingName => "Astro-2:Control-AstroEnable";
        protected override string AlternativeEnabledPropertyMappingName => "Astro-1:Control-AstroEnable";

        /// <summary>
        /// A null _enabledProperty also marks the feature unavailable in Info, so callers see it as
        /// both disabled and not offered.
        /// </summary>
        protected override bool IsEnabledAdvanced()
        {
            if (_enabledProperty == null)
            {
                Info.IsAvailable = false;
                return false;
            }
            return true;
        }

        public DimmingDuration DimmingDurations { get; set; }
        public OutputLevel DimmingLevels { get; set; }
        public OutputLevel DimmingLevelsMin { get; set; }
        public OutputLevel DimmingLevelsMax { get; set; }
        public OutputLevel DimmingLevelsOff { get; set; }
        /// <summary>
        /// Lazily built on first read and then kept, so later changes to Latitude, Longitude or the
        /// UTC shift take effect only after Location is set again (for example to null).
        /// </summary>
        public Location Location
        {
            get
            {
                if (location == null)
                    location = GetLocation();
                return location;
            }
            set
            {
                location = value;
            }
        }
        public string OperatingModes { get; set; }

        public AstroDimFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
        }

        /// <summary>
        /// Discards the previous level and duration holders; values are filled in only later, by
        /// OnConfigurationPropertiesRead.
        /// </summary>
        public override void OnConfigurationChange(Dictionary<string, OperatingMode> operatingModesDictonary, Dictionary<string, EcgProperty> propertyDictonary)
        {
            Init();
        }

        /// <summary>
        /// Depends on Init having created the holders; called first, the Update methods would
        /// dereference null holders.
        /// </summary>
        public override void OnConfigurationPropertiesRead()
        {
            UpdateAfterConfigurationPropertiesRead();
        }

        private void Init()
        {
            OperatingModes = "operating";
            InitDimmingDurations();
            InitDimmingLevels();
        }

        private void UpdateAfterConfigurationPropertiesRead()
        {
            UpdateDimmingDurations();
            UpdateDimmingLevels();
        }

        /// <summary>
        /// Only DimmingLevels gets a Changed handler, so only its edits are written back to the
        /// device properties; the min, max and off holders are read-only reference data.
        /// </summary>
        private void InitDimmingLevels()
        {
            DimmingLevels = new OutputLevel();
            // The event argument is the element number 1 to 5 that changed;
            // UpdateOutputValuesToDataModel maps it to the matching property.
            DimmingLevels.Changed += (s, e) => UpdateOutputValuesToDataModel(e);
            DimmingLevelsMin = new OutputLevel();
            DimmingLevelsMax = new OutputLevel();
            DimmingLevelsOff = new OutputLevel();
        }

        /// <summary>
        /// Element1 always carries the nominal level and Elements 2 to 5 carry DimLevel1 to
        /// DimLevel4, the same mapping that UpdateOutputValuesToDataModel uses in reverse.
        /// </summary>
        private void UpdateDimmingLevels()
        {
            DimmingLevels.Element1 = (long)_astroDimNominalLevel.IntValue;
            DimmingLevels.Element2 = (long)_astroDimLevel1.IntValue;
            DimmingLevels.Element3 = (long)_astroDimLevel2.IntValue;
            DimmingLevels.Element4 = (long)_astroDimLevel3.IntValue;
            DimmingLevels.Element5 = (long)_astroDimLevel4.IntValue;

            DimmingLevelsMin.Element1 = (long)_astroDimNominalLevel.IntMinValue;
            DimmingLevelsMin.Element2 = (long)_astroDimLevel1.IntMinValue;
            DimmingLevelsMin.Element3 = (long)_astroDimLevel2.IntMinValue;
            DimmingLevelsMin.Element4 = (long)_astroDimLevel3.IntMinValue;
            DimmingLevelsMin.Element5 = (long)_astroDimLevel4.IntMinValue;

            DimmingLevelsMax.Element1 = (long)_astroDimNominalLevel.IntMaxValue;
            DimmingLevelsMax.Element2 = (long)_astroDimLevel1.IntMaxValue;
            DimmingLevelsMax.Element3 = (long)_astroDimLevel2.IntMaxValue;
            DimmingLevelsMax.Element4 = (long)_astroDimLevel3.IntMaxValue;
            DimmingLevelsMax.Element5 = (long)_astroDimLevel4.IntMaxValue;

            DimmingLevelsOff.Element1 = (long)_astroDimNominalLevel.IntOffValue;
            DimmingLevelsOff.Element2 = (long)_astroDimLevel1.IntOffValue;
            DimmingLevelsOff.Element3 = (long)_astroDimLevel2.IntOffValue;
            DimmingLevelsOff.Element4 = (long)_astroDimLevel3.IntOffValue;
            DimmingLevelsOff.Element5 = (long)_astroDimLevel4.IntOffValue;
        }

        private void InitDimmingDurations()
        {
            DimmingDurations = new DimmingDuration();
        }

        /// <summary>
        /// Three durations separate the four level changes after the start time; the schedule
        /// builders read them as minutes.
        /// </summary>
        private void UpdateDimmingDurations()
        {
            DimmingDurations.Element1 = (long)_astroDimDuration1.IntValue;
            DimmingDurations.Element2 = (long)_astroDimDuration2.IntValue;
            DimmingDurations.Element3 = (long)_astroDimDuration3.IntValue;
        }

        /// <summary>
        /// Returns the larger of a one-minute floor and the fade time rounded up to whole hours.
        /// With is4DimDevice false, both spans stay zero and the result is TimeSpan.Zero.
        /// </summary>
        private TimeSpan GetMinimumDiffrencesInTime(bool is4DimDevice, long astroFadeTime)
        {
            TimeSpan fadeDifferencesInTime = new TimeSpan(0, 0, 0, 0, 0);
            TimeSpan fourDimDifferencesInTime = new TimeSpan(0, 0, 0, 0, 0);
            TimeSpan minimumDifferencesInTime = new TimeSpan(0, 0, 0, 0, 0);

            if (is4DimDevice)
            {
                var astroFadeTimes = ConstantListValues.Instance.AstroDimRangeValues();

                // 4 dimming items need minimum 1 minute difference 
                // Add this by default to make it simple
                fourDimDifferencesInTime = new TimeSpan(0, 0, 1, 0, 0);

                // The Any check guarantees that the FirstOrDefault below finds a match, so its
                // Value is the table entry for this key.
                if (astroFadeTimes.Any(x => x.Key == astroFadeTime))
                {
                    string fadeTime = astroFadeTimes.Where(x => x.Key == astroFadeTime).FirstOrDefault().Value;

                    // Entries other than "OFF" must be in hours:minutes form. For example, "0:30"
                    // has minutes above zero, so the hour rounds up to 1, giving 1 hour; "2:00"
                    // gives 2 hours.
                    if (!fadeTime.Equals("OFF"))
                    {
                        int minutes = Convert.ToInt16(fadeTime.Split(':')[1]);
                        int hour = (minutes) > 0 ? Convert.ToInt16(fadeTime.Split(':')[0]) + 1 : Convert.ToInt16(fadeTime.Split(':')[0]);
                        fadeDifferencesInTime = new TimeSpan(0, 0, hour, 0, 0);
                    }
                }
            }

            // For example, a 1-hour fade beats the 1-minute floor, while "OFF" or an unknown key
            // leaves the 1-minute floor.
            if (fourDimDifferencesInTime < fadeDifferencesInTime) { minimumDifferencesInTime = fadeDifferencesInTime; }
            else { minimumDifferencesInTime = fourDimDifferencesInTime; }

            return minimumDifferencesInTime;
        }

        /// <summary>
        /// Builds the timeline from the properties' default values rather than their current ones.
        /// The -1 tests on DimmingDurations only choose between the default and the minimum gap.
        /// </summary>
        public TimeValue GetDefaultReferenceScheduleTime()
        {
            DateTime virtualMidNightTime;
            if (AstroDimMode == AstroDimMode.TimeBased)
            {
                virtualMidNightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
            }
            else {
                // The astro anchor reruns the full-year sun loop in CalculateMidnightShift on each
                // call.
                virtualMidNightTime = GetVirtualMidnight(CalculateMidnightShift(Location.Offset,Location.LatitudeValue, Location.LongitudeValue));
            }

            // The default start time is read as minutes; a -1 default gives a zero offset.
            TimeSpan defaultStartTime = (int)_astroDimStartTime.IntDefaultValue != -1 ? new TimeSpan(0, 0, (int)_astroDimStartTime.IntDefaultValue, 0, 0) : new TimeSpan(0, 0, 0, 0);
            TimeSpan defaultDimDuration1 = DimmingDurations.Element1 != -1 ? new TimeSpan(0, 0, (int)_astroDimDuration1.IntDefaultValue, 0, 0) : MinimumDifferencesInTime;
            TimeSpan defaultDimDuration2 = DimmingDurations.Element2 != -1 ? new TimeSpan(0, 0, (int)_astroDimDuration2.IntDefaultValue, 0, 0) : MinimumDifferencesInTime;
            TimeSpan defaultDimDuration3 = DimmingDurations.Element3 != -1 ? new TimeSpan(0, 0, (int)_astroDimDuration3.IntDefaultValue, 0, 0) : MinimumDifferencesInTime;

            TimeValue time = new TimeValue();

            time.Element1 = virtualMidNightTime;
            // In time-based mode the start counts forward from calendar midnight. Otherwise it
            // counts back from virtual midnight: with virtual midnight at 00:30 and a 300-minute
            // start, dimming begins at 19:30 the day before.
            if (AstroDimMode == AstroDimMode.TimeBased)
            {
                time.Element2 = virtualMidNightTime.Add(defaultStartTime);
            }
            else {
                time.Element2 = virtualMidNightTime.Subtract(defaultStartTime);
            }
            time.Element3 = time.Element2.Add(defaultDimDuration1);
            time.Element4 = time.Element3.Add(defaultDimDuration2);
            time.Element5 = time.Element4.Add(defaultDimDuration3);
            // Element6 closes the timeline one day after the anchor; Element1 and Element6 bracket
            // the cycle.
            time.Element6 = virtualMidNightTime.AddDays(1);

            return time;
        }

        /// <summary>
        /// Uses the current start time and durations, anchored at today's 00:00. For example, a
        /// start of 1200 and durations of 60, 120 and 60 give 20:00, 21:00, 23:00 and 00:00 for
        /// Elements 2 to 5.
        /// </summary>
        public TimeValue GetTimeBasedReferenceScheduleTime()
        {
            TimeSpan dimStartTime = DimStartTime != -1 ? new TimeSpan(0, 0, (int)DimStartTime, 0, 0) : new TimeSpan(0, 0, 0, 0);
            TimeSpan dimDuration1 = DimmingDurations.Element1 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element1, 0, 0) : MinimumDifferencesInTime;
            TimeSpan dimDuration2 = DimmingDurations.Element2 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element2, 0, 0) : MinimumDifferencesInTime;
            TimeSpan dimDuration3 = DimmingDurations.Element3 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element3, 0, 0) : MinimumDifferencesInTime;
            DateTime virtualMidNightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);

            TimeValue time = new TimeValue();

            time.Element1 = virtualMidNightTime;
            time.Element2 = virtualMidNightTime.Add(dimStartTime);
            time.Element3 = time.Element2.Add(dimDuration1);
            time.Element4 = time.Element3.Add(dimDuration2);
            time.Element5 = time.Element4.Add(dimDuration3);
            time.Element6 = virtualMidNightTime.AddDays(1);

            return time;
        }

        /// <summary>
        /// Like the time-based builder, but the start is subtracted from virtual midnight, and
        /// Element6 is left at its default because no end point is set.
        /// </summary>
        public TimeValue GetAstroBasedReferenceScheduleTime()
        {
            TimeSpan dimStartTime = DimStartTime != -1 ? new TimeSpan(0, 0, (int)DimStartTime, 0, 0) : new TimeSpan(0, 0, 0, 0);
            TimeSpan dimDuration1 = DimmingDurations.Element1 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element1, 0, 0) : MinimumDifferencesInTime;
            TimeSpan dimDuration2 = DimmingDurations.Element2 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element2, 0, 0) : MinimumDifferencesInTime;
            TimeSpan dimDuration3 = DimmingDurations.Element3 != -1 ? new TimeSpan(0, 0, (int)DimmingDurations.Element3, 0, 0) : MinimumDifferencesInTime;
            var virtualMidNightTime = GetVirtualMidnight(CalculateMidnightShift(Location.Offset, Location.LatitudeValue, Location.LongitudeValue));
            TimeValue time = new TimeValue();
            time.Element1 = virtualMidNightTime;
            time.Element2 = virtualMidNightTime.Subtract(dimStartTime);
            time.Element3 = time.Element2.Add(dimDuration1);
            time.Element4 = time.Element3.Add(dimDuration2);
            time.Element5 = time.Element4.Add(dimDuration3);
            return time;
        }
        /// <summary>
        /// Anchors at tomorrow's 00:00 and adds the shift in minutes. For example, -15 gives 23:45
        /// today and 30 gives 00:30 tomorrow.
        /// </summary>
        public DateTime GetVirtualMidnight(int midNightShift)
        {
            var currentTime = DateTime.Now.AddDays(1);
            DateTime midNightTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0, 0);
            TimeSpan midNightShiftInTime = new TimeSpan(0, 0, midNightShift, 0, 0);
            DateTime virtualMidNightTime = midNightTime.Add(midNightShiftInTime);
            return virtualMidNightTime;
        }

        /// <summary>
        /// Recomputed on each read and always treats the device as 4-dim, so the result is never
        /// below one minute.
        /// </summary>
        public TimeSpan MinimumDifferencesInTime => GetMinimumDiffrencesInTime(true, AstroDimFadeTime);

        /// <summary>
        /// The stored coordinates and UTC shift are narrowed to int before the lookup.
        /// </summary>
        public Location GetLocation()
        {
            return LocationService.EcgLocation.GetSelectedLocation((int)Latitude, (int)Longitude, (int)_utcTimeShift.IntValue);
        }
        /// <summary>
        /// Averages, over 366 days from January 1 of the current year, the distance in hours
        /// between 24:00 and the midpoint of the dark span, and returns it in whole minutes. The
        /// loop runs one day past December 31 in a non-leap year.
        /// </summary>
        public int CalculateMidnightShift(double selectedOffset, double selectedLatitude, double selectedLongitude)
        {
            double sunriseTimebuffer = 0, sunsetTimebuffer = 0, totalMidnightTime = 0;
            var startDate = new DateTime(DateTime.Now.Year, 1, 1);
            for (int day = 1; day <= 366; day++)
            {
                AstroBasedUtils.GetSunLocation(startDate, out SunDawn currentSunrise, out SunDawn currentSunset,
                    selectedOffset, selectedLatitude, selectedLongitude);
                // When either result is null, the previous day's values are reused; on the first
                // day they fall back to zero.
                if (currentSunrise != null && currentSunset != null)
                {
                    sunsetTimebuffer = currentSunrise.Set;
                    sunriseTimebuffer = currentSunset.Rise;
                }
                startDate = startDate.AddDays(1);
                // For example, with sunsetTimebuffer at 20 and sunriseTimebuffer at 6, actualNight
                // is 4+6=10, totalNight is 20+5=25 and the shift is +1 hour. A +1 hour shift on
                // every day gives 366*60/366=60 minutes.
                double actualNight = (24 - sunsetTimebuffer) + sunriseTimebuffer;
                double totalNight = sunsetTimebuffer + (actualNight / 2);

                double shiftfromMidnight = totalNight - 24;
                totalMidnightTime += shiftfromMidnight;

            }
            return Convert.ToInt32(totalMidnightTime * 60 / 366);
        }

        /// <summary>
        /// Level 1 goes through the NominalLevel setter, and levels 2 to 5 write the properties
        /// directly. Any other level is ignored, and Convert.ToUInt64 throws OverflowException for
        /// a negative element.
        /// </summary>
        private void UpdateOutputValuesToDataModel(int level)
        {
            switch (level)
            {
                case 1: NominalLevel = DimmingLevels.Element1; break;
                case 2: _astroDimLevel1.IntValue = Convert.ToUInt64(DimmingLevels.Element2); break;
                case 3: _astroDimLevel2.IntValue = Convert.ToUInt64(DimmingLevels.Element3); break;
                case 4: _astroDimLevel3.IntValue = Convert.ToUInt64(DimmingLevels.Element4); break;
                case 5: _astroDimLevel4.IntValue = Convert.ToUInt64(DimmingLevels.Element5); break;
            }
        }
        /// <summary>
        /// Inverse of the schedule builders: Element2 becomes the start time in minutes, and each
        /// later element minus its predecessor becomes a duration. Elements left at
        /// DateTime.MinValue are skipped, and the change event is published even when nothing was
        /// written.
        /// </summary>
        public void UpdateDimDurationToDataModel(TimeValue time)
        {
            if (DimStartTime != -1 && time.Element2 != DateTime.MinValue)
            {
                if (AstroDimMode == AstroDimMode.TimeBased)
                    DimStartTime = GetTimeBasedDimStartTimeInMinutes(time.Element2);
                else
                    DimStartTime = GetDimStartTimeInMinutes(time.Element2);
            }
            if ((int)_astroDimDuration1.IntValue != -1 && time.Element3 != DateTime.MinValue)
            {
                // The cast truncates to whole minutes. For example, 20:00 to 21:30:40 stores 90,
                // and the DimmingDurations holder is refreshed to match the property.
                _astroDimDuration1.IntValue = (ulong)time.Element3.Subtract(time.Element2).TotalMinutes;
                DimmingDurations.Element1 = (uint)_astroDimDuration1.IntValue;
            }
            if ((int)_astroDimDuration2.IntValue != -1 && time.Element4 != DateTime.MinValue)
            {
                _astroDimDuration2.IntValue = (ulong)time.Element4.Subtract(time.Element3).TotalMinutes;
                DimmingDurations.Element2 = (uint)_astroDimDuration2.IntValue;
            }
            if ((int)_astroDimDuration3.IntValue != -1 && time.Element5 != DateTime.MinValue)
            {
                _astroDimDuration3.IntValue = (ulong)time.Element5.Subtract(time.Element4).TotalMinutes;
                DimmingDurations.Element3 = (uint)_astroDimDuration3.IntValue;
            }

            _messenger.Publish(new AstroDimFeatureChangedEvent(this));
        }

        DateTime realMidnightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
        /// <summary>
        /// Minutes from today's 00:00 to the given time. For example, 20:00 today gives 1200, and
        /// 01:00 tomorrow gives 1500.
        /// </summary>
        private int GetTimeBasedDimStartTimeInMinutes(DateTime time2)
        {
            TimeSpan timeDifference = new TimeSpan(Convert.ToInt32(0), 0, 0);
            DateTime timeToStopDimming = time2;
            DateTime startTime = DateTime.Now.Date;
            timeDifference = timeToStopDimming - startTime;
            return Convert.ToInt32(timeDifference.TotalMinutes);
        }
        /// <summary>
        /// Minutes before virtual midnight, matching the Subtract in the astro builders. For
        /// example, with virtual midnight at 00:30, 19:30 gives 300. Each call reruns the yearly
        /// sun calculation.
        /// </summary>
        public int GetDimStartTimeInMinutes(DateTime time2)
        {
            TimeSpan timeDifference = new TimeSpan(Convert.ToInt32(0), 0, 0);
            DateTime timeToStopDimming = time2;
            DateTime startTime = GetVirtualMidnight(CalculateMidnightShift(Location.Offset, Location.LatitudeValue, Location.LongitudeValue));
            timeDifference = startTime - timeToStopDimming;
            return Convert.ToInt32(timeDifference.TotalMinutes);
        }
        /// <summary>
        /// Rounds the level at the given index and snaps it to the nearest allowed value from
        /// Get4DimList, built from that index's min, max and off values. An empty candidate list
        /// makes First throw InvalidOperationException.
        /// </summary>
        public double ValidateRangeOutputLevel(int level)
        {
            double outputLevelValue = DimmingLevels[level];
            bool offSupported = true;
            long offValue = DimmingLevelsOff[level];
            double outputLevelMinValue = DimmingLevelsMin[level];
            double outputLevelMaxValue = DimmingLevelsMax[level];
            bool isPresetValue = true;
            List<double> filteredList = new List<double>();

            if (isPresetValue)
            {
                outputLevelValue = Math.Round(outputLevelValue);
                filteredList = Get4DimList(offSupported, (int)offValue, outputLevelMinValue, outputLevelMaxValue);
            }

            // OrderBy is stable, so on a tie the candidate earlier in the list wins. With the list
            // [0,10..100], 7 snaps to 10, while 5 is equally near 0 and 10 and returns 0.
            outputLevelValue = filteredList.OrderBy(item => Math.Abs(outputLevelValue - item)).First();

            return outputLevelValue;
        }

        /// <summary>
        /// Keeps the entries of Device4Dim inside [min, max], or just min when min is not below
        /// max. The off value is then prepended when below min or appended when above max. For
        /// example, min 20, max 80 and off 0 give [0,20,21,...,80].
        /// </summary>
        private List<double> Get4DimList(bool offSupported, int offValue, double outputLevelMinValue, double outputLevelMaxValue)
        {
            List<double> filteredList = new List<double>();

            if (outputLevelMinValue < outputLevelMaxValue && outputLevelMinValue != outputLevelMaxValue)
            {
                filteredList = Device4Dim.Where(x => x >= outputLevelMinValue && x <= outputLevelMaxValue).ToList();
            }
            else
            {
                filteredList = new List<double>(new double[] { outputLevelMinValue });
            }

            // With the Count check, a range that holds no entry (for example min 1, max 9) stays
            // empty, and no off value is added.
            if (offSupported && filteredList.Count > 0)
            {
                if (offValue < outputLevelMinValue && offValue != outputLevelMaxValue)
                {
                    filteredList.Insert(0, offValue);
                }
                else if (offValue > outputLevelMaxValue && offValue != outputLevelMaxValue)
                {
                    filteredList.Add(offValue);
                }
            }
            return filteredList;
        }

        private List<double> device4Dim;

        /// <summary>
        /// Built once on first read: 0 followed by every whole number from 10 to 100, in ascending
        /// order, which Get4DimList relies on for its ordering.
        /// </summary>
        public List<double> Device4Dim
        {
            get
            {
                if (device4Dim == null)
                {
                    device4Dim =
                        new List<double>() {
                    0,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,
                    29,30,31,32,33,34,35,36,37,38,39,40,41,42,43,44,45,46,47,48,
                    49,50,51,52,53,54,55,56,57,58,59,60,61,62,63,64,65,66,67,68,
                    69,70,71,72,73,74,75,76,77,78,79,80,81,82,83,84,85,86,87,88,
                    89,90,91,92,93,94,95,96,97,98,99,100 };
                }
                return device4Dim;
            }
        }

    }
}
