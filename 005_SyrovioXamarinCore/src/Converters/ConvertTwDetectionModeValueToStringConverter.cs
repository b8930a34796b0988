/*
 * Formats a TwDetectionModes value as text through Utils.ConvertTwDetectionModeValueToString. It
 * implements IValueConverter directly, so a null or wrongly typed value throws from the cast
 * instead of being caught, and converting back is not supported.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ConvertTwDetectionModeValueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var mode = (TwDetectionModes)value;
            return Utils.Utils.ConvertTwDetectionModeValueToString(mode);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
