/*
 * Picks the light sensor enabled or disabled icon for a bound flag; reverse binding yields
 * UnsetValue through the base class.
 */
using System;
using Syrovio.Bt.Core.Resources;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class LightSensorEnabledToImageConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? "lightsensorenabled.png" : "lightsensordisabled.png";
        }
    }
}
