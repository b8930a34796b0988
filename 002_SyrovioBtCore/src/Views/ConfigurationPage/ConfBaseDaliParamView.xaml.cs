/*
 * Code-behind that only builds the view's compiled XAML layout and adds no behavior of its own.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfBaseDaliParamView : ContentView
    {
        public ConfBaseDaliParamView()
        {
            InitializeComponent();
        }
    }
}
