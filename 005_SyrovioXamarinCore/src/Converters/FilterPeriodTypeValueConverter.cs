/*
 * Labels a filter period type with localized text, using the All, from-day or from-period resource
 * string for the three known members.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms.Internals;

namespace Syrovio.Xamarin.Core.Converters
{
    [Preserve(AllMembers = true)]
    public class FilterPeriodTypeValueConverter : BaseValueConverter<PeriodType, string>
    {
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods

        #endregion

        #region BaseValueConverter Overrides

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
                    // Any other enum value falls back to the member name "All" from ToString
                    // rather than the localized All resource, so this label is not localized.
                    return PeriodType.All.ToString();
            }
        }

        #endregion
    }
}
