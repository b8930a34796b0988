/*
 * Three icon sizes, with the same members as the Controls.Cells IconType.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum IconType
    {
        SmallIcon,
        MediumIcon,
        BigIcon
    }
}
