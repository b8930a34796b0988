/*
 * Code-behind for the NFC enable page; it builds the XAML and binds the injected view model.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Syrovio.T4TField.Maui.Pages.EnableNfc;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EnableNfcView : BaseView
{
	public EnableNfcView(EnableNfcViewModel enableNfcViewModel)
	{
        InitializeComponent();
        BindingContext = enableNfcViewModel;
    }
}
