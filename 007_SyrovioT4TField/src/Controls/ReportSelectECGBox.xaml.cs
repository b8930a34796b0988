/*
 * Code-behind for a Grid whose children and bindings are defined in its paired XAML.
 */
namespace Syrovio.T4TField.Controls
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSelectECGBox : Grid
    {
        public ReportSelectECGBox()
        {
            // Builds the XAML children, whose bindings resolve against the inherited
            // BindingContext.
            this.InitializeComponent();
        }
    }
}
