/*
 * Maps a light level percentage to one of nine icons, lightlevel0 to lightlevel8.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class LightLevelToImageConverter : BaseValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == 0) // always starting at 0%
                return "lightlevel0.png";

            if (value == 100) // always ending at 100%
                return "lightlevel8.png";

            // From 1 to 99 the bands are 15 wide, so 50 falls below 60 and gets lightlevel4, and
            // 95 gets lightlevel7.
            if (value < 15)
                return "lightlevel1.png";
            if (value < 30)
                return "lightlevel2.png";
            if (value < 45)
                return "lightlevel3.png";
            if (value < 60)
                return "lightlevel4.png";
            if (value < 75)
                return "lightlevel5.png";
            if (value < 90)
                return "lightlevel6.png";
            if (value < 100)
                return "lightlevel7.png";

            // Only values below 0 or above 100 reach this point, and they get the same icon as 0.
            return "lightlevel0.png";
        }
    }
}
