/*
 * Labels the controller filter: with no list at all it shows the localised all text, otherwise the
 * item count in brackets, so three items give "(3)".
 */
using System;
using System.Collections;
using System.Globalization;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class FilterControllerCountValueConverter : BaseValueConverter<IList, string>
    {
        protected override string Convert(IList value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return AppResources.All;

            return $"({value.Count})";
        }
    }
}
