/*
 * Shows the tuning factor content and binds it to the view model passed to its constructor.
 */
namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class TuningFactorView : ContentView
{
    public TuningFactorView(TuningFactorViewModel tuningFactorViewModel)
    {
        InitializeComponent();
        BindingContext = tuningFactorViewModel;
    }
}
