/*
 * Turns a colour temperature value into a half-transparent swatch colour, scaled against the
 * MinTwLevel and MaxTwLevel of the active controller's configuration. The controller manager is
 * fetched once from the service locator when the converter is built. The configuration is read
 * again on every Convert call, so the swatch follows whichever controller is active at that
 * moment.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ColorTemperatureToRgbConverter : IValueConverter
    {
        #region Private fields

        private readonly IBleControllerManager _bleControllerManager;

        #endregion //Private fields
        #region Construction

        public ColorTemperatureToRgbConverter()
        {
            _bleControllerManager = ServiceUtils.GetService<IBleControllerManager>();
        }

        #endregion //Construction
        #region Interface IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Color targets are accepted; any other target type throws here, because this
            // class has no catch-all base.
            if (targetType != typeof(Color))
            {
                throw new ArgumentException("Invalid argument: targetType must be Color", nameof(targetType));
            }

            if (value == null)
            {
                return Color.Transparent;
            }

            // Unboxing needs a boxed ushort exactly; an int or any other numeric type throws
            // InvalidCastException.
            var ctValue = (ushort)value;

            var controller = _bleControllerManager.ActiveController;

            var parameterSet = controller.Configuration;
            var twMin = parameterSet.MinTwLevel;
            var twMax = parameterSet.MaxTwLevel;
            var dimMin = parameterSet.MinLightLevel;
            var dimMax = parameterSet.MaxLightLevel;

            var rgbPercentage = ColorUtil.GetColorForTemperature3(ctValue, twMax, twMin);

            // Alpha is fixed at 0.5, so the swatch always lets half of what lies beneath it show
            // through.
            var color = Color.FromRgba(rgbPercentage.R, rgbPercentage.G, rgbPercentage.B, 0.5F);

            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //Interface IValueConverter
    }
}
