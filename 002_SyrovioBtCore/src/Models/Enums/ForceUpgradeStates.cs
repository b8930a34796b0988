namespace Syrovio.Bt.Core.Models.Enums
{
    public enum ForceUpgradeStates
    {
        None = 0, //No forced update
        Request = 1, //The app requested a forced update
        UpdateInProgress = 2, //The forced update is in progress
    }
}
