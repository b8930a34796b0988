/*
 * Inverts a bound bool one way; a null or non-bool value yields UnsetValue from the base class.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class BoolInvertConverter : BaseValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
