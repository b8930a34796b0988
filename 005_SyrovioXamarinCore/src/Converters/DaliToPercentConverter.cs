/*
 * Converts both ways between a DaliLevel and an int percentage, passing each direction to the
 * matching Utils helper. Both directions go through the base class, so a failing cast or helper
 * yields UnsetValue.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.Converters
{
    public class DaliToPercentConverter : BaseValueConverter<DaliLevel, int>
    {
        protected override int Convert(DaliLevel value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.DaliValueToPercent(value);
        }

        protected override DaliLevel ConvertBack(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.PercentToDaliValue(value);
        }
    }
}
