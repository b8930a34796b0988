/*
 * Selects resistor-based or temperature-based protection. It holds the start and end derating
 * resistances, a read-only shut-off flag with a settable value, and a final power reduction level.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IThermalProtectionFeature : IFeature
    {
        ThermalProtectionMode ThermalProtectionMode { get; set; }
        long StartDeratingResistance { get; set; }
        long EndDeratingResistance { get; set; }
        bool ShutOff { get;}
        long ShutOffValue { get; set; }
        long FinalPowerReductionLevel { get; set; }
    }
    public enum ThermalProtectionMode { ResistorBased, TemperatureBased};
}
