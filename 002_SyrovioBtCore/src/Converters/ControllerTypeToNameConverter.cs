/*
 * Shows a controller type as its display name by handing it to Utils.ConvertControllerTypeToName;
 * reverse binding yields UnsetValue.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class ControllerTypeToNameConverter : BaseValueConverter<ControllerTypes, string>
    {
        protected override string Convert(ControllerTypes value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertControllerTypeToName(value);
        }
    }
}
