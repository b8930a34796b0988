/*
 * Items flagged as new get the GroupingIsNewBackgroundColor from Styles; all other items get the
 * ordinary grouping background.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class EcgIsNewToBackColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool isNew, Type targetType, object parameter, CultureInfo culture)
        {
            return isNew ? Styles.GroupingIsNewBackgroundColor :Styles.GroupingBackgroundColor;
        }
    }
}
