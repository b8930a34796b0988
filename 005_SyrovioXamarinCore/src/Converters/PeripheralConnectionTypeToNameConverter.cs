/*
 * Shows a peripheral connection type's display name by delegating to
 * Utils.ConvertPeripheralConnectionTypeToName. The parameter is ignored, and any exception from
 * the cast or from that helper becomes UnsetValue through the base class.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.Converters
{
    public class PeripheralConnectionTypeToNameConverter : BaseValueConverter<PeripheralConnectionType, string>
    {
        #region Private Properties
      
        #endregion

        #region Constructor
        #endregion

        #region Private Methods
        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(PeripheralConnectionType value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertPeripheralConnectionTypeToName(value);
        }
        #endregion
    }
}
