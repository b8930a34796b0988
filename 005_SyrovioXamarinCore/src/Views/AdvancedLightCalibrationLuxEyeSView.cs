/*
 * Declares a BaseView-derived view whose constructor only runs component initialization.
 */
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class AdvancedLightCalibrationLuxEyeSView : BaseView
    {
        public AdvancedLightCalibrationLuxEyeSView()
        {
            InitializeComponent();
        }
    }
}
