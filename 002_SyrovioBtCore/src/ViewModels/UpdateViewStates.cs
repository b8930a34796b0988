namespace Syrovio.Bt.Core.ViewModels
{
    /// <summary>
    /// States of the firmware update view
    /// </summary>
    internal enum UpdateViewStates
    {
        FirmwareInfo,
        InProgress,
        WaitForControllerRestart,
        FinishedUpdating,
        Broken,
        Offline
    }
}
