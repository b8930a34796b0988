/*
 * Converts a stored PIR ushort value to a TimeSpan and back for two-way bindings; both directions
 * are left to the matching Utils.Utils methods.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class PirToTimeSpanConverter : BaseValueConverter<ushort, TimeSpan>
    {
        protected override TimeSpan Convert(ushort value, Type targetType, object parameter, CultureInfo culture) => Utils.Utils.ConvertPirValueToTimeSpan(value);

        protected override ushort ConvertBack(TimeSpan value, Type targetType, object parameter, CultureInfo culture) => Utils.Utils.ConvertTimeSpanToPirValue(value);
    }
}
