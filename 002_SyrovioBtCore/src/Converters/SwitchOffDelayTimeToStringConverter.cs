/*
 * Formats a boxed ushort switch-off delay as display text through the shared Utils helper.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SwitchOffDelayTimeToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed ushort, so a boxed int such as 30 throws
            // InvalidCastException.
            return Utils.Utils.ConvertSwitchoffDelayTimeValueToString((ushort) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
