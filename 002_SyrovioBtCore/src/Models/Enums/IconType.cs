/*
 * Explicit icon sizes 0 to 2; Cells.IconType reaches the same numbers implicitly.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum IconType
    {
        SmallIcon=0,
        MediumIcon=1,
        BigIcon=2
    }
}
