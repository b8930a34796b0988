/*
 * Picks the selected or not-selected marker image for a bound flag; reverse binding yields
 * UnsetValue.
 */
using System;
using System.Globalization;


namespace Syrovio.Bt.Core.Converters
{
    public class IsSelectedToImageSourceValueConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool isSelected, Type targetType, object parameter, CultureInfo culture)
        {
            return isSelected ? "selected.png" : "notselected.png";
        }
    }
}
