/*
 * Shows a bool as the localised yes or no text from AppResources; there is no reverse conversion.
 */
using System;
using Syrovio.Bt.Core.Resources;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class BoolToStringConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? AppResources.Yes : AppResources.No;
        }
    }
}
