/*
 * Turns a boxed StatesAfterFailure value into display text for a Xamarin.Forms binding by way of
 * the shared Utils helper.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using StatesAfterFailure =
    Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration.StatesAfterFailure;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class StateAfterPowerFailureToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value fails this unboxing cast with NullReferenceException, and an unrelated
            // boxed type throws InvalidCastException.
            return Utils.Utils.ConvertStateAfterPowerFailureValueToString((StatesAfterFailure) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
