/*
 * Shows a byte switch-on level as a percentage, so 40 becomes "40 %", while 0 shows the localized
 * off text.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
{
    public class SwitchOnLevelConverter : BaseValueConverter<byte, string>
    {
        protected override string Convert(byte value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != 0 ? $"{value} %" : AppResources.OffState;
        }
    }
}
