/*
 * Yields true when the bound string has content; null and "" both give false, while "a" gives
 * true.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class StingToBoolConverter : BaseValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
