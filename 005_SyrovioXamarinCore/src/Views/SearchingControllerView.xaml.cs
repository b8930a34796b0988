/*
 * Code-behind for a XAML view built on the shared base view, with XAML compiled ahead.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchingControllerView : Common.BaseView
    {
        public SearchingControllerView()
        {
            // Creates the controls declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
