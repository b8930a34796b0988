/*
 * Gives the save icon file name only when saving is needed; false gives an empty string as the
 * image name.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IsSaveNeededToImageConverter : BaseValueConverter<bool, string>  
    {
        protected override string Convert(bool saveNeeded, Type targetType, object parameter, CultureInfo culture)
        {
            if (!saveNeeded)
            {
                return "";
            }

            return "save.png";
        }
    }

    
}
