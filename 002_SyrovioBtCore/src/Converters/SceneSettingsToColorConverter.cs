/*
 * Produces the preview color of a scene. Its tunable-white level is mapped onto the active
 * controller's configured level range, or the result is white when the controller has no
 * tunable-white ballast.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SceneSettingsToColorConverter: IValueConverter
    {
        private readonly IBleControllerManager _bleControllerManager;

        /// <summary>
        /// The controller manager is resolved once, through ServiceUtils, when the converter is
        /// created.
        /// </summary>
        public SceneSettingsToColorConverter()
        {
            _bleControllerManager = ServiceUtils.GetService<IBleControllerManager>();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Color targets are accepted; null values give Transparent, and values of any
            // other type throw.
            if (targetType != typeof(Color))
                throw new ArgumentException("Invalid argument: targetType must be Color", nameof(targetType));

            if (value == null)
                return Color.Transparent;

            if (!(value is SceneViewModel sceneSettings))
                throw new ArgumentException("Invalid type of the value parameter: it must be an instance of SceneViewModel class", nameof(value));

            // An active controller must exist here, since its Configuration is read directly.
            var controller = _bleControllerManager.ActiveController;
            var config = controller.Configuration;

            var minTemperature = config.MinTwLevel;
            var maxTemperature = config.MaxTwLevel;

            // GetColorForTemperature2 takes the maximum level before the minimum.
            var temperatureColor = controller.HasAnyTunableWhiteBallast ? ColorUtil.GetColorForTemperature2(sceneSettings.TwLevel, maxTemperature, minTemperature) : Color.White;

            // Rebuilding the color from R, G and B yields a fully opaque color.
            return Color.FromRgb(temperatureColor.R, temperatureColor.G, temperatureColor.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
