/*
 * True for any non-empty string, including whitespace such as " "; false for null or empty.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class StingToBoolConverter : BaseValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value);
    }
}
