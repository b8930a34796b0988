/*
 * Chooses a week day's background color from its selected flag: the selected style when true, the
 * plain style when false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class WeekDayToBackColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool activated, Type targetType, object parameter, CultureInfo culture)
        {
            if(!activated)
                return Styles.WdBackgroundColor;

            return Styles.WdSelectedBackgroundColor;
        }
    }
}
