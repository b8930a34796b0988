/*
 * Pairs a settable lamp operation counter with a one-time resettable monitoring value held as a
 * ProgrammingValue.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ILampOperatingTimeFeature : IFeature
    {
        long LampOperationCounter { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue OneTimeResettableMonitoring { get; set; }
    }
}
