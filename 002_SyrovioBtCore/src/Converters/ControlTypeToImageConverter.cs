/*
 * Maps a slider type to the background image of the slider that shows it, so the button that
 * switches to the next control shows that control.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Converters
{
    public class ControlTypeToImageConverter : BaseValueConverter<SliderType, string>
    {
        protected override string Convert(SliderType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case SliderType.ColorLevel:
                    return "colorcircle.png";
                case SliderType.TemperatureLevel:
                    return "temperaturelevelslider.png";
                default:
                    return "sliderBk.png";
            }
        }
    }
}
