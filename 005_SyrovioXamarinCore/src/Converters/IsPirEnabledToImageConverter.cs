/*
 * Maps a bool to the PIR sensor icon, pirenabled.png for true and pirdisabled.png for false; the
 * parameter is ignored.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IsPirEnabledToImageConverter : BaseValueConverter<bool, string>  
    {
        protected override string Convert(bool isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            if (!isEnabled)
            {
                return "pirdisabled.png";
            }

            return "pirenabled.png";
        }
    }

    
}
