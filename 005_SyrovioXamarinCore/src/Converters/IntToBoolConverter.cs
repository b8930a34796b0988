/*
 * True only for positive integers, so 1 gives true while 0 and -1 give false.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IntToBoolConverter : BaseValueConverter<int, bool>
    {
        protected override bool Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return value > 0;
        }
    }
}
