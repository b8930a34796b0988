/*
 * Code-behind for a BaseView page whose XAML is compiled at build time and loaded when
 * constructed.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkView : BaseView
    {
        public NetworkView()
        {
            InitializeComponent();
        }
    }
}
