/*
 * Turns a peripheral type into its display name through Utils.ConvertPeripheralTypeToName,
 * ignoring the parameter. A null or mistyped bound value, or an exception from the helper, yields
 * UnsetValue from the base class.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.Converters
{
    public class PeripheralTypeToNameConverter : BaseValueConverter<PeripheralType, string>
    {
        #region Private Properties
      
        #endregion

        #region Constructor
        #endregion

        #region Private Methods
        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(PeripheralType value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertPeripheralTypeToName(value);
        }
        #endregion
    }
}
