/*
 * Code-behind for a XAML-defined view derived from BaseView, with its markup compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllerInfoView : BaseView
    {
        public ControllerInfoView()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
