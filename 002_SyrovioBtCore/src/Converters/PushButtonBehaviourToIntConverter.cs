/*
 * Converts a push-button behaviour enum to its numeric value for a binding, and back again.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class PushButtonBehaviourToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // These are unboxing casts: the value must be a boxed PushButtonBehaviours here and a
            // boxed int in ConvertBack, or the cast throws.
            return (int)(PushButtonBehaviours)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (PushButtonBehaviours)(int)value;
        }
    }
}
