/*
 * Code-behind for a build-time-compiled XAML view based on BaseView; its constructor only loads
 * the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchOnLevelView : global::Syrovio.Bt.Core.Views.Common.BaseView
    {
        public SwitchOnLevelView()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
