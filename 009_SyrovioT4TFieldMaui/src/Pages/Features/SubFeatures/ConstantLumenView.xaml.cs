/*
 * Hosts the injected ConstantLumenViewModel as this content view's binding context.
 */
namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class ConstantLumenView : ContentView
{
    public ConstantLumenView(ConstantLumenViewModel constantLumenViewModel)
    {
        InitializeComponent();
        BindingContext = constantLumenViewModel;
    }
}
