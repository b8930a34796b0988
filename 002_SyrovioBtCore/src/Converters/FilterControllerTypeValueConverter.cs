/*
 * Names a controller type for the filter through a new ControllerTypeToNameConverter. If that
 * converter returns UnsetValue, the string cast throws and this converter returns UnsetValue too.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class FilterControllerTypeValueConverter : BaseValueConverter<ControllerTypes, string>
    {
        protected override string Convert(ControllerTypes value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueStr = (string)new ControllerTypeToNameConverter().Convert(value, null, null, null);
            return valueStr;
        }
    }
}
