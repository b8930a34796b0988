/*
 * Builds the page's XAML layout and binds it to the injected positioning guide view model.
 */
namespace Syrovio.T4TField.Maui.Pages.PositionGuide;

public partial class PositioningGuideView : BaseView
{
	public PositioningGuideView(PositioningGuideViewModel positioningGuideViewModel)
	{
		InitializeComponent();
		BindingContext = positioningGuideViewModel;
	}
}
