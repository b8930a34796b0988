/*
 * Picks the connection icon from a bool: false shows notconnected.png and true shows
 * connected.png. The parameter is unused, and a null or non-bool bound value returns UnsetValue
 * through the base class.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IsConnectedToImageSourceValueConverter : BaseValueConverter<bool, string>
    {
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods

        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(bool isConnected, Type targetType, object parameter, CultureInfo culture)
        {
            if (!isConnected)
            {
                return "notconnected.png";
            }

            return "connected.png";
        }
        #endregion
    }

}
