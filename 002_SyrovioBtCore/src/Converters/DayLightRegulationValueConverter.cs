/*
 * Shows a daylight regulation value as a percentage, so 40 gives "40 %", while 0 shows the
 * localised off text instead.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class DayLightRegulationValueConverter : BaseValueConverter<ushort, string>
    {
        protected override string Convert(ushort value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == 0)
            {
                return (AppResources.OffState);
            }
            else
            {
                return string.Format("{0} %", value);
            }
        }
    }
}
