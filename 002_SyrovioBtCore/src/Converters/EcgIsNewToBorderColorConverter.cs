/*
 * Items flagged as new get the selected grouping border colour, so they are outlined like a
 * selection; other items get the ordinary border.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class EcgIsNewToBorderColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool isNew, Type targetType, object parameter, CultureInfo culture)
        {
            return isNew ? Styles.GroupingSelectedBorderColor : Styles.GroupingBorderColor;
        }
    }
}
