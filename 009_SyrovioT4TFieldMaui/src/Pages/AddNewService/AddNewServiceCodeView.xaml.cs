/*
 * Non-dismissable popup that takes its view model through the constructor, enables saving only
 * while the description holds visible text, and starts the view model when opened.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Syrovio.T4TField.Maui.Common.Behavior;

namespace Syrovio.T4TField.Maui.Pages.AddNewService;

public partial class AddNewServiceCodeView : Popup
{
    public AddNewServiceCodeView( AddNewServiceCodeViewModel addNewServiceCodeViewModel)
    {
        InitializeComponent();
		this.BindingContext = addNewServiceCodeViewModel;
		CanBeDismissedByTappingOutsideOfPopup = false;
		// Empty or whitespace-only text, such as "  ", turns saving off.
		ServiceCodeDescription.TextChanged += (s, e) => addNewServiceCodeViewModel.IsSaveButtonEnable = !string.IsNullOrWhiteSpace(e.NewTextValue);
	}
	private void AddNewServiceCodePopup_Opened(object sender, PopupOpenedEventArgs e) {
		(this.BindingContext as AddNewServiceCodeViewModel).Start();
	}
}
