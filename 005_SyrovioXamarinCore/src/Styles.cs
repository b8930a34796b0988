/*
 * Shared colours, paddings and sizes read by the views. The values are fixed when the class is
 * first used; the standard cell padding is 5 on every side on Android and has a left inset of 10
 * elsewhere.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core
{
    public static class Styles
    {
        //Padding for a standard cell
        public static readonly Thickness CellContentPadding = Device.RuntimePlatform == Device.Android ? new Thickness(5) : new Thickness(10, 5, 5, 5);

        //Padding for cell with a selectable option
        //It depends on the image that is used for the checkmark
        public static readonly Thickness SelectableCellContentPadding = new Thickness(5, 5, 15, 5);

        /// <summary>
        /// Same as a uniform Thickness of 5.
        /// </summary>
        public static readonly Thickness HeaderCellContentPadding = new Thickness(5, 5, 5, 5);

        /// <summary>
        /// The brand orange is repeated as a separate field for buttons, slider wheel, checkmark
        /// and tab bar, so each one can be changed on its own.
        /// </summary>
        public static readonly Color SyrovioColor = Color.FromRgb(233, 91, 13);
        public static readonly Color ButtonTextColor = Color.FromRgb(233, 91, 13);
        public static readonly Color ButtonTintColor = Color.FromRgb(233, 91, 13);

        /// <summary>
        /// A fixed height of 3 units, not a proportional or auto row.
        /// </summary>
        public static readonly GridLength ConnectionStatusIndicatorHeight = new GridLength(3, GridUnitType.Absolute);

        public static readonly Color CellTitleColor = Color.FromRgb(208, 208, 208);
        public static readonly Color CellBackgroundColor = Color.FromRgb(224, 224, 224);
        public static readonly double CellTitleHeight = 50;

        // colors based on Material Design
        public static readonly Color BlackColor = Color.FromRgb(0, 0, 0);

        //DARK
        public static readonly Color MainDarkTextColor = Color.FromRgba(0, 0, 0, 0.87);
        /// <summary>
        /// With a fractional alpha, FromRgba takes the double overload, so channels run from 0 to
        /// 1: this is black at 54 percent opacity.
        /// </summary>
        public static readonly Color SecondaryDarkTextColor = Color.FromRgba(0, 0, 0, 0.54);
        public static readonly Color DisabledDarkTextColor = Color.FromRgba(0, 0, 0, 0.38);
        public static readonly Color DividerDarkColor = Color.FromRgba(0, 0, 0, 0.12);

        //LIGHT
        public static readonly Color MainLightTextColor = Color.FromRgba(1.0, 1.0, 1.0, 1.0);
        /// <summary>
        /// The 1s here mean full white on the 0 to 1 scale, not 1 out of 255, because 0.7 selects
        /// the double overload.
        /// </summary>
        public static readonly Color SecondaryLightTextColor = Color.FromRgba(1, 1, 1, 0.7);
        public static readonly Color DisabledLightTextColor = Color.FromRgba(1, 1, 1, 0.5);
        public static readonly Color DividerLightColor = Color.FromRgba(1, 1, 1, 0.12);

        public static readonly Color SliderWheelTextShadow = Color.FromRgb(233, 91, 13);
        public static readonly Color SliderWheelText = Color.FromRgb(233, 91, 13);
        public static readonly Color SelectableCheckMarkColor = Color.FromRgb(233, 91, 13);

        public static readonly Color TabBarTintColor = Color.FromRgb(233, 91, 13);

        /// <summary>
        /// Same value as MainDarkTextColor, 87 percent black.
        /// </summary>
        public static readonly Color DividerColor = Color.FromRgba(0, 0, 0, 0.87);
        public static readonly Color ActivityIndicatorColor = Color.FromRgba(0, 0, 0, 0.87);

        public static readonly Color MainMenuBackGround = Color.White;
    }
}
