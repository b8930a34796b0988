/*
 * Maps a boxed SwitchOnModeState value to its display text for Xamarin.Forms bindings, with the
 * wording chosen by the shared Utils helper.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SwitchOnModeStateToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null cannot be unboxed to the enum and throws NullReferenceException.
            return Utils.Utils.ConvertSwitchOnModeToString((SwitchOnModeState) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
