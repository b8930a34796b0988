/*
 * Maps a Controllersignal level to the file name of the matching signal-strength image for a
 * Xamarin.Forms binding.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ViewModels.ControllerViewModel;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class SignalStrengthToImageValueConverter: IValueConverter
    {
        /// <summary>
        /// Callable only through IValueConverter. Level1 to Level4 become signal1.png to
        /// signal4.png, and a null, a different type or an unlisted level yields null.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Controllersignal)
            {
                switch ((Controllersignal)value)
                {
                    case Controllersignal.Level1:
                        return "signal1.png";
                    case Controllersignal.Level2:
                        return "signal2.png";
                    case Controllersignal.Level3:
                        return "signal3.png";
                    case Controllersignal.Level4:
                        return "signal4.png";
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
