/*
 * Picks the grouping background colour from Styles: the selected variant when the bound flag is
 * true and the plain one otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ButtonSelectedToBackColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool isSelected, Type targetType, object parameter, CultureInfo culture)
        {
            return isSelected ? Styles.GroupingSelectedBackgroundColor : Styles.GroupingBackgroundColor;
        }
    }
}
