/*
 * Three icon sizes, small to big, with the same members as Models.IconType.
 */
namespace Syrovio.Xamarin.Core.Controls.Cells
{
    public enum IconType
    {
        SmallIcon,
        MediumIcon,
        BigIcon
    }
}
