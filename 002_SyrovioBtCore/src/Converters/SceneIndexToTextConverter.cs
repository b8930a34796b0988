/*
 * Shows scene indices 0 to 3 as the numbers 1 to 4 (for example, 2 becomes "3"), and indices 4 and
 * above as blank.
 */
using System;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
{
    public class SceneIndexToTextConverter : BaseValueConverter<byte, string>
    {
        protected override string Convert(byte value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value >= 4)
                return "";

            return (value + 1).ToString();
        }
    }
}
