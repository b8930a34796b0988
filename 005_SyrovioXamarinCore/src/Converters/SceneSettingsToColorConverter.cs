/*
 * Picks a display color for a scene. The scene's tunable-white level is mapped through ColorUtil
 * within the active controller's configured range, or the color is plain white when the controller
 * has no tunable white. The controller manager is resolved from the MvvmCross container when the
 * converter is constructed, so the container must be ready before the converter is created.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class SceneSettingsToColorConverter : IValueConverter
    {
        private readonly IBleControllerManager _bleControllerManager;

        public SceneSettingsToColorConverter()
        {
            _bleControllerManager = MvvmCross.Platform.Mvx.Resolve<IBleControllerManager>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Color target is accepted. A null value gives Transparent, and any value that
            // is not a SceneViewModel throws.
            if (targetType != typeof(Color))
                throw new ArgumentException($"Invalid argument: targetType must be {nameof(Color)}",
                    nameof(targetType));

            if (value == null)
                return Color.Transparent;

            if (!(value is SceneViewModel))
                throw new ArgumentException(
                    $"Invalid type of the value parameter: it must be an instance of {nameof(SceneViewModel)} class",
                    nameof(value));

            var scene = (SceneViewModel) value;

            var controller = _bleControllerManager.ActiveController;
            var configuration = controller.Configuration;
            var minTwLevel = configuration.MinTwLevel;
            var maxTwLevel = configuration.MaxTwLevel;
            var twLevel = scene.TwLevel;
            var color = controller.HasTunableWhite
                ? ColorUtil.GetColorForTemperature2(twLevel, maxTwLevel, minTwLevel)
                : Color.White;

            // Rebuilding the color from R, G and B drops any alpha, so the result is always
            // opaque.
            return Color.FromRgb(color.R, color.G, color.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
