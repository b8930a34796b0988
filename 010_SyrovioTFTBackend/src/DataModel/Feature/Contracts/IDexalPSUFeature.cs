/*
 * A feature type that adds no members beyond IFeature.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IDexalPSUFeature : IFeature
    {
    }
}
