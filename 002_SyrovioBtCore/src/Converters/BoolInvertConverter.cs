/*
 * Negates a bound bool, so true shows as false; ConvertBack is not overridden, so reverse binding
 * yields UnsetValue.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class BoolInvertConverter : BaseValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
