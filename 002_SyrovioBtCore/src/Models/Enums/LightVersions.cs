namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// All light versions supported
    /// </summary>
    public enum LightVersions
    {
        Legacy=0,
        BtEcoPhase2 = 1,
    }
}
