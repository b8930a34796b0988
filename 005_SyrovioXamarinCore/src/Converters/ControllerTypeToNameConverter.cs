/*
 * Shows a controller type's display name by delegating to Utils.ConvertControllerTypeToName. The
 * parameter is ignored, and a bad bound value or an exception inside that helper comes back as
 * UnsetValue through the base class.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ControllerTypeToNameConverter : BaseValueConverter<ControllerType, string>
    { 
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods
        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(ControllerType value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utils.Utils.ConvertControllerTypeToName(value);
        }
        #endregion
    }
}
