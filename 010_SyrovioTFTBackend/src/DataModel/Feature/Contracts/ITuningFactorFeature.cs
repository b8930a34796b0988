/*
 * Holds the tuning factor limits and value, a reference lumen output, and the PWM pulse width and
 * cycle.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface ITuningFactorFeature : IFeature
    {
        long MaximumTuningFactor { get; set; }
        long MinimumTuningFactor { get; set; }
        long TuningFactor { get; set; }
        long ReferenceLumenOutput { get; set; }
        long PwmPulsWidth { get; set; }
        long PwmCycle { get; set; }
        OperatingCurrentMode OperatingCurrentMode { get; }
        /// <summary>
        /// Returns nothing, so any computed result can only surface through settable members such
        /// as PwmPulsWidth and PwmCycle. The nominal cycle is a ulong, while the three currents are
        /// long.
        /// </summary>
        void CalcPwmValue(long operatingCurrent, long minimumOperatingCurrent, long maximumOperatingCurrent, ulong nominalPwmCycle);
    }
}
