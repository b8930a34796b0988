/*
 * Maps a controller view model's signal level to a signal icon file name, one way only. Level1 to
 * Level4 give signal1.png to signal4.png, using the SignalLevels enum nested in
 * BaseControllerViewModel.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ViewModels.Items;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SignalStrengthToImageValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BaseControllerViewModel.SignalLevels signal)
            {
                switch (signal)
                {
                    case BaseControllerViewModel.SignalLevels.Level1:
                        return "signal1.png";
                    case BaseControllerViewModel.SignalLevels.Level2:
                        return "signal2.png";
                    case BaseControllerViewModel.SignalLevels.Level3:
                        return "signal3.png";
                    case BaseControllerViewModel.SignalLevels.Level4:
                        return "signal4.png";
                }
            }

            // Other values, including null, return null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
