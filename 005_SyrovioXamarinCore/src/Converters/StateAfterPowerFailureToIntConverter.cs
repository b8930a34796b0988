/*
 * Converts a StatesAfterFailure value to its int value and back, so it can serve two-way bindings
 * to int-typed properties.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using StatesAfterFailure = Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration.StatesAfterFailure;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class StateAfterPowerFailureToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int) (StatesAfterFailure) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The back conversion needs a boxed int, and an int outside the enum's defined members
            // still converts without error.
            return (StatesAfterFailure)(int) value;
        }
    }
}
