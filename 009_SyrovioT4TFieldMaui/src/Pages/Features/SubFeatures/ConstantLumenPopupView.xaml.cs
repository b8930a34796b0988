/*
 * Shows a popup bound to the view model passed into the constructor, and on iOS only gives
 * ConstantLumenPopup a fixed 600 by 400 size.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using Syrovio.T4TField.Maui.Controls;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class ConstantLumenPopupView : Popup
{
	public ConstantLumenPopupView(ConstantLumenPopupViewModel constantLumenPopupViewModel)
	{
		InitializeComponent();
		BindingContext = constantLumenPopupViewModel;

		if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			// Other platforms keep whatever size the markup or defaults give.
			ConstantLumenPopup.Size = new Microsoft.Maui.Graphics.Size(600, 400);
		}
	}
}
