/*
 * Code-behind for a view whose bars and time boxes are all built in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views.FeaturesView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AstroDimView : ContentView
    {
        public AstroDimView()
        {
            // Named elements such as onLbl exist only after this call.
            InitializeComponent();
        }
    }
}
