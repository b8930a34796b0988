/*
 * Reports whether a text is present: null or empty gives false, and any other string, even
 * whitespace, gives true.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class HasDescriptionToBoolConverter:BaseValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasText = !string.IsNullOrEmpty(value);

            return hasText;
        }
    }
}
