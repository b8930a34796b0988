/*
 * Code-behind for a BaseView page whose only work is loading its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : BaseView
    {
        public SettingsView()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
