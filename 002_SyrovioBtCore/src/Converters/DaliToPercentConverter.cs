/*
 * Converts a DaliLevel to a percentage for display and a percentage back to a DaliLevel, handing
 * both directions to the matching pair of Utils methods, so two-way bindings work.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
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
