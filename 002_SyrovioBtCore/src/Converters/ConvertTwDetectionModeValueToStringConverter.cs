/*
 * Shows a TwDetectionModes value as text through Utils.ConvertTwDetectionModeValueToString. This
 * class implements IValueConverter directly with no catch, so a value of any other type makes the
 * cast throw into the binding instead of yielding UnsetValue.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class ConvertTwDetectionModeValueToStringConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertTwDetectionModeValueToString((TwDetectionModes)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
