/*
 * Decides whether a date field of the period filter is shown; the string converter parameter names
 * the field.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Converters
{
    public class FilterPeriodVisibilityValueConverter : BaseValueConverter<PeriodType, bool>
    {
        protected override bool Convert(PeriodType value, Type targetType, object parameter, CultureInfo culture)
        {
            var period = value;
            var type = (string)parameter;
            switch (period)
            {
                case PeriodType.All:
                    return false;
                case PeriodType.Day:
                    // For a single day only the "To" field is shown; a missing parameter throws
                    // here, and the base returns UnsetValue.
                    return type.Equals("To");
                case PeriodType.Period:
                    return true;
                default:
                    return true;
            }
        }
    }
}
