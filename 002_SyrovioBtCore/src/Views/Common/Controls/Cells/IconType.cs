/*
 * Icon sizes implicitly numbered 0 to 2, matching the explicit values of Models.Enums.IconType.
 */
namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    public enum IconType
    {
        SmallIcon,
        MediumIcon,
        BigIcon
    }
}
