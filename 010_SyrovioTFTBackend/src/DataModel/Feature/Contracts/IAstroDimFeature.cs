/*
 * Contract for the AstroDIM feature: its mode, fade times, nominal level, start time, position,
 * UTC shift, and per-step durations and levels with their minimum, maximum and off values. It also
 * gives default, time-based and astro-based reference schedule times, writes a chosen duration
 * back to the data model, and checks an output level against the range.
 */
using System;
using static Syrovio.TFTBackend.LocationService.EcgLocation;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IAstroDimFeature : IFeature
    {
        AstroDimMode AstroDimMode { get; set; }
        long SwitchOnFadeTime { get; set; }
        long SwitchOffFadeTime { get; set; }
        long AstroDimFadeTime { get; set; }
        long NominalLevel { get; set; }
        long DimStartTime { get; set; }
        long Latitude { get; set; }
        long Longitude { get; set; }
        double UtcTimeShift { get; set; }
        DimmingDuration DimmingDurations { get; set; }
        OutputLevel DimmingLevels { get; set; }
        OutputLevel DimmingLevelsMin { get; set; }
        OutputLevel DimmingLevelsMax { get; set; }
        OutputLevel DimmingLevelsOff { get; set; }
        long MaxDimmingRange { get; }
        long MinDimmingRange { get; }
        Location Location { get; set; }
        TimeSpan MinimumDifferencesInTime { get; }
        TimeValue GetDefaultReferenceScheduleTime();
        TimeValue GetTimeBasedReferenceScheduleTime();
        TimeValue GetAstroBasedReferenceScheduleTime();
        void UpdateDimDurationToDataModel(TimeValue time);
        double ValidateRangeOutputLevel(int level);
    }
}
