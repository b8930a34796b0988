/*
 * Chooses a week day's border color from its selected flag: the selected style when true, the
 * plain style when false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class WeekDayToBorderColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool activated, Type targetType, object parameter, CultureInfo culture)
        {
            if (!activated)
                return Styles.WdBorderColor;

            return Styles.WdSelectedBorderColor;
        }
    }
}
