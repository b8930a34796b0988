/*
 * Formats a daylight regulation value as a percent label, showing the localized off text when the
 * value is zero.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
{
    public class DayLightRegulationValueConverter : BaseValueConverter<ushort, string>
    {
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods

        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(ushort value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == 0)
            {
                return AppResources.OffState;
            }

            // Any nonzero value is shown unchanged with no range check; for example, 40 becomes
            // "40 %", with a space before the sign.
            return $"{value} %";
        }
        #endregion
    }

}
