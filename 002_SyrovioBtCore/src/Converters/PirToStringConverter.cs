/*
 * Formats a raw PIR ushort as text through Utils.ConvertPirValueWithInfiniteToString. The value
 * must be a boxed ushort exactly: an int throws InvalidCastException and null throws as well,
 * since no base class catches either.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class PirToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pirValue = (ushort)value;
            return Utils.Utils.ConvertPirValueWithInfiniteToString(pirValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
