/*
 * Adds three settable long values for prestart derating, derating level and power derating level.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IDriverGuardFeature : IFeature
    {
        long PrestartDerating { get; set; }
        long DeratingLevel { get; set; }
        long PowerDeratingLevel { get; set; }
    }
}
