/*
 * Adds one settable long, EndOfLifeTime, to the common feature contract.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IEndOfLifeFeature : IFeature
    {
        long EndOfLifeTime { get; set; }
    }
}
