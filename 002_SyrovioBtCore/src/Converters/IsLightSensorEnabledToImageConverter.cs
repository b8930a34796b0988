/*
 * Picks the light sensor enabled or disabled icon for the bound flag, using the same files as
 * LightSensorEnabledToImageConverter.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class IsLightSensorEnabledToImageConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            return isEnabled ? "lightsensorenabled.png" : "lightsensordisabled.png";
        }
    }
}
