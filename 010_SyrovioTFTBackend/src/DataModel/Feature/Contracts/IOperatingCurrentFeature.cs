/*
 * Sets an operating current and its mode, and exposes the physical minimum and maximum levels as
 * read-only values.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IOperatingCurrentFeature : IFeature
    {
        OperatingCurrentMode OperatingCurrentMode { get; set; }
        long OperatingCurrent { get; set; }
        long PhysicalMinLevel { get; }
        long PhysicalMaxLevel { get; }
    }
    /// <summary>
    /// Implicit values are FixedCurrent 0, LEDSet2 1 and PWMCurrent 2; ITuningFactorFeature reads
    /// the same enum.
    /// </summary>
    public enum OperatingCurrentMode {
        FixedCurrent,
        LEDSet2,
        PWMCurrent
    }
}
