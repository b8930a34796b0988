/*
 * Maps a bound bool to the localized No or Yes resource text: false gives No and true gives Yes,
 * and the parameter is ignored.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
{
    public class BoolToStringConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
            {
                return AppResources.No;
            }
            return AppResources.Yes;
        }
    }
}
