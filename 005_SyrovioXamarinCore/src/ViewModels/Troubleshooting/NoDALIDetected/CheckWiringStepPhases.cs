/*
 * Two wiring check phases, with CheckLight at 0 and CheckCable at 1.
 */
namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum CheckWiringStepPhases
    {
        CheckLight,
        CheckCable
    }
}
