/*
 * Wiring check phases in declaration order: light check 0, cable check 1.
 */
namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum CheckWiringStepPhases
    {
        CheckLight,
        CheckCable
    }
}
