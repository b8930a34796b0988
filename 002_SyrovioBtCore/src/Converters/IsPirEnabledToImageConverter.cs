/*
 * Picks the Pir enabled or disabled icon for the bound flag; the reverse direction yields
 * UnsetValue.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class IsPirEnabledToImageConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            return isEnabled ? "pirenabled.png" : "pirdisabled.png";
        }
    }
}
