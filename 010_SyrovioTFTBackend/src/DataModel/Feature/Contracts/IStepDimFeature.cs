/*
 * Repeats the presence detection shape under Sd names: input status, level, start fade, end fade
 * and hold time. It adds a nominal level and a startup fade time.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IStepDimFeature : IFeature
    {
        long SdInputStatus { get; set; }
        long SdLevel { get; set; }
        long StartFadeTime { get; set; }
        long EndFadeTime { get; set; }
        long HoldTime { get; set; }
        long NominalLevel { get; set; }
        long StartupFadeTime { get; set; }
    }
}
