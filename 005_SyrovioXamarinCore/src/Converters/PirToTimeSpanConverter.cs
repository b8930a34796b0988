/*
 * Converts both ways between a raw PIR ushort and a TimeSpan, passing each direction to a Utils
 * helper. Errors in either direction come back as UnsetValue from the base class.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class PirToTimeSpanConverter : BaseValueConverter<ushort, TimeSpan>
    {
        protected override TimeSpan Convert(ushort value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertPirValueToTimeSpan(value);
        }

        protected override ushort ConvertBack(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertTimeSpanToPirValue(value);
        }
    }
}
