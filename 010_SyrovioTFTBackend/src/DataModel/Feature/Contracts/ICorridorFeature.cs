/*
 * Declares corridor settings: a Frequency, three read-only behaviour flags, and the Operative,
 * Standby and Standby2 DALI levels. In declaration order, each level is preceded by a numbered
 * fade time and hold time, and a StartupBehaviour value follows the levels.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ICorridorFeature : IFeature
    {
        long Frequency { get; set; }
        bool SwitchOnOff { get; }
        bool SetResetLevel { get; }
        bool DimUpDown { get; }
        long FadeTime1 { get; set; }
        long HoldTime2 { get; set; }
        long OperativeDaliLevel { get; set; }
        long FadeTime3 { get; set; }
        long HoldTime4 { get; set; }

        long StandbyDaliLevel { get; set; }
        long FadeTime5 { get; set; }
        long HoldTime6 { get; set; }

        long Standby2DaliLevel { get; set; }

        long StartupBehaviour { get; set; }
    }
}
