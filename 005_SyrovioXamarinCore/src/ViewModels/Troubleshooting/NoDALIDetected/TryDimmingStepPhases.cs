/*
 * Sub-phases of the dimming step: light-control question, then mute question.
 */
namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum TryDimmingStepPhases
    {
        AskingLightControl,
        AskingToMuteError
    }
}
