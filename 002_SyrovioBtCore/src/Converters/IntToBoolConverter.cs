/*
 * Treats a number as a flag: any positive int gives true, and zero or a negative value gives
 * false.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class IntToBoolConverter : BaseValueConverter<int, bool>
    {
        protected override bool Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return value > 0;
        }
    }
}
