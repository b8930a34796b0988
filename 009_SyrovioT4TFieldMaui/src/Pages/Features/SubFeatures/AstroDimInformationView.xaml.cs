/*
 * Content view that builds its XAML layout, then takes the view model passed to its constructor as
 * its binding source.
 */
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public partial class AstroDimInformationView : ContentView
    {
        public AstroDimInformationView(AstroDimInformationViewModel astroDimInformationViewModel)
        {
            InitializeComponent();

            // Bindings declared in this view's XAML resolve against this view model.
            BindingContext = astroDimInformationViewModel;
        }
    }
}
