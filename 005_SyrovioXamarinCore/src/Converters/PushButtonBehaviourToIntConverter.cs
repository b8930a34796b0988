/*
 * Casts PushButtonBehaviours to its underlying int and back. ConvertBack accepts any boxed int, so
 * a number that names no member comes back as an unnamed enum value. A null or non-int value
 * throws in either direction.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class PushButtonBehaviourToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)((PushButtonBehaviours)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (PushButtonBehaviours)((int)value);
        }
    }
}
