/*
 * Code-behind for a XAML-defined view deriving from BaseView, with compiled XAML.
 */
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerPasswordView : Views.Common.BaseView
    {
        public ControllerPasswordView()
        {
            // Generated from the paired XAML file; without this call the view's declared controls
            // are never created.
            InitializeComponent();
        }
    }
}
