/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled from XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Hcl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HclPointEditorView : Views.Common.BaseView
    {
        public HclPointEditorView()
        {
            // Builds the XAML-declared elements; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
