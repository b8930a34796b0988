/*
 * Restart phases numbered 0 to 3: ask, restart, reconnect, reconnected.
 */
namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    public enum RestartStepPhases
    {
        AskToRestart,
        Restarting,
        Reconnecting,
        Reconnected
    }
}
