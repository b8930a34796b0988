/*
 * Labels the chosen filter period with the localised text for all, day or period.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class FilterPeriodTypeValueConverter : BaseValueConverter<PeriodType, string>
    {
        protected override string Convert(PeriodType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case PeriodType.All:
                    return AppResources.All;
                case PeriodType.Day:
                    return AppResources.FromDay;
                case PeriodType.Period:
                    return AppResources.FromPeriod;
                default:
                    // An unknown value gets the enum name of All as plain text, not the localised
                    // all label.
                    return PeriodType.All.ToString();
            }
        }
    }
}
