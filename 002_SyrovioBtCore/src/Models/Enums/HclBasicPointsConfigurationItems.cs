/*
 * Point configuration items, implicitly 0 to 4 in order, with Unknown at 4.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum HclBasicPointsConfigurationItems : int
    {
        BaseLevel = 0,
        ActivationLevel,
        FadeTime,
        TimeStamp,
        Unknown,
    }
}
