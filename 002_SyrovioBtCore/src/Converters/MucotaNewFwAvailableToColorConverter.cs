/*
 * When the bound flag is true the text turns red; otherwise it keeps the SecondaryDarkTextColor
 * from Styles.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class MucotaNewFwAvailableToColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? Color.Red : Styles.SecondaryDarkTextColor;
        }
    }
}
