/*
 * Code-behind for a XAML page built on BaseView, whose constructor only loads the markup compiled
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Helpers;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Converters;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedLightCalibrationView : BaseView
    {
        public AdvancedLightCalibrationView() : base()
        {
            // Builds the elements declared in XAML, so fields for named elements stay unset until
            // this call returns.
            InitializeComponent();
        }
    }
}
