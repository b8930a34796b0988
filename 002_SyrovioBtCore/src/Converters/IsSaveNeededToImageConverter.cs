/*
 * Shows the save icon only while the bound flag is true; otherwise the file name is empty.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class IsSaveNeededToImageConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool saveNeeded, Type targetType, object parameter, CultureInfo culture)
        {
            return saveNeeded ? "save.png" : "";
        }
    }
}
