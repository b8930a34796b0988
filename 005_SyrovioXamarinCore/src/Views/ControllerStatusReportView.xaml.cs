/*
 * Code-behind for a compiled-XAML view deriving from BaseView; it only builds its markup-defined
 * content.
 */
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerStatusReportView : BaseView
    {
        public ControllerStatusReportView()
        {
            // Builds the XAML-declared elements; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
