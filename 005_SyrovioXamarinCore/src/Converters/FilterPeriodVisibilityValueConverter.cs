/*
 * Decides visibility from the period type and a string parameter. The result is hidden for All and
 * shown for Period and for unlisted members. For Day it is shown only when the parameter is
 * exactly "To".
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Models.App;
using Xamarin.Forms.Internals;

namespace Syrovio.Xamarin.Core.Converters
{
    [Preserve(AllMembers = true)]
    public class FilterPeriodVisibilityValueConverter : BaseValueConverter<PeriodType, bool>
    {
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods

        #endregion

        #region BaseValueConverter Overrides

        protected override bool Convert(PeriodType value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value;
            // The parameter must be a string or null. A non-string throws at this cast, and a null
            // throws at Day's Equals call; both end in UnsetValue from the base class.
            var paramString = (string) parameter;
            switch (type)
            {
                case PeriodType.All:
                    return false;
                case PeriodType.Day:
                    return paramString.Equals("To");
                case PeriodType.Period:
                    return true;
                default:
                    return true;
            }
        }

        #endregion
    }
}
