/*
 * Formats a seconds count as text through Utils.Utils.ConvertSecondsValueToString, one way only.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class TimeInSecondsToStringConverter : BaseValueConverter<ushort, string>
    {
        protected override string Convert(ushort value, Type targetType, object parameter, CultureInfo culture) => Utils.Utils.ConvertSecondsValueToString(value);

        /// <summary>
        /// The reverse conversion always throws, so a binding using this converter cannot write
        /// back.
        /// </summary>
        protected override ushort ConvertBack(string value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException("PirToStringConverter does not support String to ushort conversion!");
    }
}
