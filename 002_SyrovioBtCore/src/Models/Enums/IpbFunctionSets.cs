/*
 * Push-button function sets, implicitly numbered from 0 (On) to 11 (Customized); inserting a
 * member renumbers every later one.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum IpbFunctionSets
    {
        On,
        OnOff,
        OnOffDim,
        OnOffDimStartStopLr,
        OnOffDimStartStopLrGp1,
        OnOffDimGp2,
        OnOffDimGp3,
        OnOffDimGp4,
        SceneToggle,
        OnOffDimG1G2,
        OnOffDimG1G2withStartStopLr,
        Customized //customized setting for single push button
    }
}
