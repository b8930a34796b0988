/*
 * Adds a single settable FadeTime to the common feature contract.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ISoftSwitchOffFeature : IFeature
    {
        long FadeTime { get; set; }
    }
}
