/*
 * Yields true when the bound value is not null and accepts any value type, because it implements
 * IValueConverter directly; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ConnectedItemValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
        	return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
