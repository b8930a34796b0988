/*
 * Builds the XAML-defined view and binds it to the view model passed to its constructor.
 */
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class PowerOnDelayView : ContentView
{
    public PowerOnDelayView(PowerOnDelayViewModel powerOnDelayViewModel)
    {
        InitializeComponent();
        // XAML bindings without their own source read from this view model.
        BindingContext = powerOnDelayViewModel;
    }
}
