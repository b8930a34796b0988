/*
 * Adds a single read-only Active flag to the common feature contract.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IDimToDarkFeature : IFeature
    {
        bool Active { get; }
    }
}
