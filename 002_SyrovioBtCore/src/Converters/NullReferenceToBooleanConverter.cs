/*
 * Reports whether the bound value is non-null, but only when the binding's target type is exactly
 * Boolean. Any other target type, including a nullable bool, throws ArgumentException to the
 * caller, since nothing here catches it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class NullReferenceToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof (Boolean))
                throw new ArgumentException("Invalid argument: targetType must be Boolean", "targetType");

            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
