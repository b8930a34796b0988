/*
 * Labels a controller filter. A null list shows the localized All text, and otherwise the item
 * count appears in brackets, so three items give "(3)" and an empty list gives "(0)".
 */
using System;
using System.Collections;
using System.Globalization;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
{
    public class FilterControllerCountValueConverter : BaseValueConverter<IList, String>
    {
        protected override string Convert(IList value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return AppResources.All;
            }

            return $"({value.Count})";
        }
    }
}
