using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class SwitchOnModeStateToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertSwitchOnModeToString((SwitchOnModeState) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
