/*
 * Internal states of an update view, from firmware info through progress and finish to broken or
 * offline.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    internal enum UpdateViewStates
    {
        FirmwareInfo,
        InProgress,
        FinishedUpdating,
        Broken,
        Offline
    }
}
