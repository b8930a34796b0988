/*
 * Code-behind for a Xamarin.Forms view whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageConfigurationsView
    {
        public ManageConfigurationsView()
        {
            // Builds the controls declared in the paired XAML before the view is used.
            InitializeComponent();
        }
    }
}
