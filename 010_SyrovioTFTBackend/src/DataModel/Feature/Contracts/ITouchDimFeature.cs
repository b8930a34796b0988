/*
 * Declares touch dimming settings in several groups: a frequency and two sets of read-only switch,
 * set-reset and dim flags. Numeric levels come with numbered fade and hold times, followed by
 * read-only sensor flags and the colour and level values.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ITouchDimFeature : IFeature
    {
        long Frequency { get; set; }
        bool SwitchOnOff { get; }
        bool SetResetLevel { get; }
        bool DimUpDown { get; }
        /// <summary>
        /// The 2-suffixed flags repeat SwitchOnOff, SetResetLevel and DimUpDown as a second set.
        /// </summary>
        bool SwitchOnOff2 { get; }
        bool SetResetLevel2 { get; }
        bool DimUpDown2 { get; }


        long MainsPowerLevel { get; set; }
        long FadeTime1 { get; set; }
        long OperativeDaliLevel { get; set; }
        long HoldTime2 { get; set; }
        long FadeTime3 { get; set; }
        long FadeTime4 { get; set; }
        long StandbyDaliLevel { get; set; }
        long HoldTime5 { get; set; }

        /// <summary>
        /// All four of these flags are read-only, so this contract cannot change them.
        /// </summary>
        bool LsActive { get; }
        bool PdActive { get; }
        bool PdHolidayMode { get; }
        bool AutoDisablePdActive { get; }

        long MainsPowerColour { get; set; }
        long SwitchOnColour { get; set; }
        long MainsPowerLevel2 { get; set; }
        long OperativeLevel { get; set; }
    }
}
