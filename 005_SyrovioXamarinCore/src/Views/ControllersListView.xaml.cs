/*
 * Code-behind for a XAML-compiled page deriving from BaseView; construction only builds its
 * declared layout.
 */
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Views.Common;
namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControllersListView : BaseView
    {
        public ControllersListView()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
