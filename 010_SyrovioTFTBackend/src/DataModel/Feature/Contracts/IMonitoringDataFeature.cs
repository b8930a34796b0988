/*
 * Groups five monitoring values: three energy or power readings and two diagnostics blocks. Each
 * is typed as ProgrammingValue from the configuration data model rather than as a raw long, unlike
 * most other feature settings.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IMonitoringDataFeature : IFeature
    {
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue ActiveEnergyPower { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue ApparentEnergyPower { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue LoadSideEnergyPower { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue ControlGearDiagnostics { get; set; }
        Syrovio.TFTBackend.ConfigurationService.DataModel.ProgrammingValue LightSourceDiagnostics { get; set; }
    }
}
