/*
 * Formats a ushort count of seconds as display text through the shared Utils helper; converting
 * text back to seconds throws NotImplementedException.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class TimeInSecondsToStringConverter : BaseValueConverter<ushort, string>
    {
        protected override string Convert(ushort value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertSecondsValueToString(value);
        }

        protected override ushort ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("PirToStringConverter does not support String to ushort conversion!");
        }
    }
}
