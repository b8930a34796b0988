/*
 * Typed base for the app's value converters, plus the marker object they return when a conversion
 * fails. Xamarin.Forms bindings call the object-typed IValueConverter methods. These cast the
 * incoming value to TFrom or TTo and pass it to the typed overloads a subclass writes. Any
 * exception, from the cast or from the subclass, is caught and BindingConstant.UnsetValue is
 * returned in its place. Converting back is opt-in, because the default typed ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Syrovio.Xamarin.Core.Converters
{
    #region BaseValueConverter

    /// <summary>
    /// Preserve with AllMembers keeps the linker from removing members of this type.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class BaseValueConverter<TFrom, TTo> : IValueConverter
    {
        #region Methods

        protected abstract TTo Convert(TFrom value,
                                            Type targetType,
                                            object parameter,
                                            CultureInfo culture);

        public object Convert(object value,
                                Type targetType,
                                object parameter,
                                CultureInfo culture)
        {
            try
            {
                // Unboxing null into a value-type TFrom throws NullReferenceException, and a value
                // of another type throws InvalidCastException. Both are caught below, so the
                // binding gets UnsetValue instead of an error.
                return Convert((TFrom)value, targetType, parameter, culture);
            }
            catch (Exception)
            {
                return BindingConstant.UnsetValue;
            }
        }

        public object ConvertBack(object value,
                                    Type targetType,
                                    object parameter,
                                    CultureInfo culture)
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

        protected virtual TFrom ConvertBack(TTo value,
                                                Type targetType,
                                                object parameter,
                                                CultureInfo culture)
        {
            // Because this throws, a one-way converter's public ConvertBack returns UnsetValue
            // rather than raising NotSupportedException to the binding.
            throw new NotSupportedException();
        }

        #endregion
    }

    #endregion

    #region BindingConstant

    [Preserve(AllMembers = true)]
    public class BindingConstant
    {
        #region Declarations

        private readonly string _debug;

        #endregion

        #region Constructors
        private BindingConstant(string debug)
        {
            _debug = debug;
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            return "Binding:" + _debug;
        }

        #endregion

        #region Constants / Static

        public static readonly BindingConstant DoNothing =
            new BindingConstant("DoNothing");

        public static readonly BindingConstant UnsetValue =
            new BindingConstant("UnsetValue");

        #endregion
    }

    #endregion
}
