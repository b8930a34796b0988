/*
 * Sorts a light level into one of nine icons. 0 and 100 each have their own image, and values in
 * between fall into steps of 15. For example, 14 gives level 1, 15 gives level 2 and 89 gives
 * level 6.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class LightLevelToImageConverter : BaseValueConverter<int, string>       
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == 0)
            {
                return "lightlevel0.png";
            }

            if (value == 100)
            {
                return "lightlevel8.png";
            }

            // Negative values also pass this test and show the level 1 image.
            if (value < 15)
            {
                return "lightlevel1.png";
            }

            if (value < 30)
            {
                return "lightlevel2.png";
            }

            if (value < 45)
            {
                return "lightlevel3.png";
            }

            if (value < 60)
            {
                return "lightlevel4.png";
            }

            if (value < 75)
            {
                return "lightlevel5.png";
            }

            if (value < 90)
            {
                return "lightlevel6.png";
            }

            if (value < 100)
            {
                return "lightlevel7.png";
            }

            // Only values above 100 reach this line, and they show the level 0 image.
            return "lightlevel0.png";
        }
    }

}
