/*
 * Yields true only for a non-null, non-empty string; text made only of whitespace still counts as
 * present.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class HasDescriptionToBoolConverter : BaseValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return !String.IsNullOrEmpty(value);
        }
    }
}
