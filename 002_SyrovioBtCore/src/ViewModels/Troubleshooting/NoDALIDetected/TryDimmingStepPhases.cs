/*
 * Dimming step phases: asking for light control 0, asking to mute an error 1.
 */
namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum TryDimmingStepPhases
    {
        AskingLightControl,
        AskingToMuteError
    }
}
