/*
 * Code-behind tying a BaseView subclass to build-time-compiled XAML.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.DiscoveryControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchingControllerView : BaseView
    {
        public SearchingControllerView()
        {
            // Generated from the XAML; creates its declared elements.
            this.InitializeComponent();
        }
    }
}
