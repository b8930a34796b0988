
/*
 * Page that binds to the injected protection view model and starts that model each time the page
 * appears.
 */
namespace Syrovio.T4TField.Maui.Pages.Protection;

public partial class ProtectionView : BaseView
{
    public ProtectionView(ProtectionViewModel protectionViewModel)
    {
        InitializeComponent();
        BindingContext = protectionViewModel;
    }
    /// <summary>
    /// Runs on every appearance, so Start may be called more than once.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as ProtectionViewModel).Start();
    }
}
