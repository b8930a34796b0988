/*
 * Picks lightsensorenabled.png for true and lightsensordisabled.png for false, ignoring the
 * parameter. Its output matches IsLightSensorEnabledToImageConverter.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class LightSensorEnabledToImageConverter : BaseValueConverter<bool, string>  
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value)
            {
                return "lightsensorenabled.png";
            }

            return "lightsensordisabled.png";
        }
    }

    
}
