/*
 * Builds the view's XAML-defined layout, then binds it to the view model passed to the
 * constructor.
 */
namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class AstroDimAstroBasedView : ContentView
{
	public AstroDimAstroBasedView(AstroDimAstroBasedViewModel astroDimAstroBasedViewModel)
	{
        InitializeComponent();
        BindingContext = astroDimAstroBasedViewModel;
    }
}
