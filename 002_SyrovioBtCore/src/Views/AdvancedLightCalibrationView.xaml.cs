/*
 * Code-behind for a BaseView page whose constructor does nothing but load the layout declared in
 * the paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    public partial class AdvancedLightCalibrationView : BaseView
    {
        public AdvancedLightCalibrationView()
        {
            // Must run before any element named in the XAML is used, because those fields are
            // unset until it runs.
            InitializeComponent();
        }
    }
}
