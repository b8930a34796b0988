/*
 * Formats a switch-on level byte: 0 shows the localized off text, and any other value shows a
 * percentage, such as 75 giving "75 %".
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class SwitchOnLevelConverter : BaseValueConverter<byte, string>
    {
        protected override string Convert(byte value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == 0 ? AppResources.OffState : string.Format("{0} %", value);
        }
    }
}
