/*
 * Gives value converters a typed base: the public IValueConverter methods cast the incoming object
 * to TFrom or TTo and call the typed overrides. Any exception becomes BindingConstant.UnsetValue
 * instead, whether it comes from a failed cast, a null for a value type or the override itself.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public abstract class BaseValueConverter<TFrom, TTo> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return Convert((TFrom)value, targetType, parameter, culture);
            }
            catch (Exception)
            {
                return BindingConstant.UnsetValue;
            }
        }

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ConvertBack((TTo)value, targetType, parameter, culture);
            }
            catch (Exception)
            {
                return BindingConstant.UnsetValue;
            }
        }

        /// <summary>
        /// Subclasses that bind one way leave this as it is; the NotImplementedException it throws
        /// is caught by the public ConvertBack and turned into UnsetValue.
        /// </summary>
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
