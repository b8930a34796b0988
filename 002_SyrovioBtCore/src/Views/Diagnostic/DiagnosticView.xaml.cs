    /*
     * Code-behind binding a BaseView subclass to build-time-compiled XAML markup.
     */
    using Syrovio.Bt.Core.Views.Common;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Diagnostic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosticView : BaseView
    {
        public DiagnosticView()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
