/*
 * Adds a settable DC light level and a read-only LockDali flag.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IEmergencyModeFeature : IFeature
    {
        long DCLightLevel { get; set; }
        bool LockDali { get; }
    }
}
