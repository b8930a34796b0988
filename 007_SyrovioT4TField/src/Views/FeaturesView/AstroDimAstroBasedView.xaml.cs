/*
 * Code-behind that only builds the XAML layout; all values and commands arrive through bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views.FeaturesView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AstroDimAstroBasedView : ContentView
    {
        public AstroDimAstroBasedView()
        {
            // Assigns named elements such as DaylightSavingSwitch, which are null until this runs.
            InitializeComponent();
        }
    }
}
