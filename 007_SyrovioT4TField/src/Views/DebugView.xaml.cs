/*
 * Code-behind for the debug page, whose constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugView : BaseView
    {
        public DebugView()
        {
            InitializeComponent();
        }
    }
}
