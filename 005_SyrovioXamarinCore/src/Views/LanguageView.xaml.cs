/*
 * Code-behind for a XAML page built on BaseView, with its markup compiled at build time.
 */
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Controls;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageView : BaseView
    {
        public LanguageView()
        {
            // Builds the XAML-declared controls, which stay null until this runs.
            InitializeComponent();
        }
    }
}
