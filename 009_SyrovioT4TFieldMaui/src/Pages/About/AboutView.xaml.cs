/*
 * Shows the about menu bound to AboutViewModel and hands each tapped row to it, which opens that
 * row's page.
 */
using Syrovio.T4TField.Maui.Models;

namespace Syrovio.T4TField.Maui.Pages.About;

public partial class AboutView : BaseView
{
    private readonly AboutViewModel _aboutViewModel;

    public AboutView(AboutViewModel aboutViewModel)
    {
        InitializeComponent();
        BindingContext = aboutViewModel;
        _aboutViewModel = aboutViewModel;
    }

    private async void OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        // A tapped item that is not an AboutList arrives as null, which OpenItemAsync ignores.
        await _aboutViewModel.OpenItemAsync(e.Item as AboutList);
    }
}
