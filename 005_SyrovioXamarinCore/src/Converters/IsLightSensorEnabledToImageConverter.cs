/*
 * Chooses the enabled or disabled light sensor icon from a bool. It gives the same result as
 * LightSensorEnabledToImageConverter, with the test written the other way round.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IsLightSensorEnabledToImageConverter : BaseValueConverter<bool, string>  
    {
        protected override string Convert(bool isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            if (!isEnabled)
            {
                return "lightsensordisabled.png";
            }

            return "lightsensorenabled.png";
        }
    }

    
}
