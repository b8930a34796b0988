/*
 * Maps a device signal level to a signal icon file name, one way only; Level1 to Level4 give
 * signal1.png to signal4.png.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SignalStrengthToImageSourceValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DeviceSignal signal)
            {
                switch (signal)
                {
                    case DeviceSignal.Level1:
                        return "signal1.png";
                    case DeviceSignal.Level2:
                        return "signal2.png";
                    case DeviceSignal.Level3:
                        return "signal3.png";
                    case DeviceSignal.Level4:
                        return "signal4.png";
                }
            }

            // Values that are not DeviceSignal, and levels without a case, yield null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
