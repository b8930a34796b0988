using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using StatesAfterFailure =
    Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration.StatesAfterFailure;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class StateAfterPowerFailureToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertStateAfterPowerFailureValueToString((StatesAfterFailure) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
