/*
 * Converts a power-failure state enum to its numeric value for a binding, and back again.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class StateAfterPowerFailureToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // These are unboxing casts: the value must be a boxed StatesAfterFailure here and a
            // boxed int in ConvertBack, or the cast throws.
            return (int)(StatesAfterFailure)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (StatesAfterFailure)(int)value;
        }
    }
}
