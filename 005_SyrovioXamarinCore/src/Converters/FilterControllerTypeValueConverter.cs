/*
 * Names a filter's controller type by running a new ControllerTypeToNameConverter through its
 * public object-typed Convert. If that inner call fails it returns UnsetValue, the string cast
 * then throws, and this class's own base wrapper returns UnsetValue too.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms.Internals;

namespace Syrovio.Xamarin.Core.Converters
{
    [Preserve(AllMembers = true)]
    public class FilterControllerTypeValueConverter : BaseValueConverter<ControllerType, string>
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
            return (string) new ControllerTypeToNameConverter().Convert(value, null, null, null);
        }

        #endregion
    }
}
