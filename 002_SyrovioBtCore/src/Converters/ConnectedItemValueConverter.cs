/*
 * Reports whether a bound item exists: any non-null value gives true and null gives false; the
 * reverse direction is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ConnectedItemValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
