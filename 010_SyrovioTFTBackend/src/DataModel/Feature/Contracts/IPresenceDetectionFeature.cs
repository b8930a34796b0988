/*
 * Declares presence detection settings as settable longs: an input status, a level, a start fade
 * time, an end fade time and a hold time.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IPresenceDetectionFeature : IFeature
    {
        long PdInputStatus { get; set; }
        long PdLevel { get; set; }
        long StartFadeTime { get; set; }
        long EndFadeTime { get; set; }
        long HoldTime { get; set; }
    }
}
