/*
 * Code-behind for a BaseView page whose layout comes from XAML compiled at build time.
 */
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserModeView : BaseView
    {
        public UserModeView()
        {
            // Builds the XAML-defined elements, so code that uses named elements must come after
            // this call.
            InitializeComponent();
        }
    }
}
