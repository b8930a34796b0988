/*
 * Backs the language picker page: the constructor makes the injected view model the page's binding
 * context, and the selection handler passes the first selected Language on to that view model's
 * languageSelectionChange.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Models;

namespace Syrovio.T4TField.Maui.Pages.ChangeLanguage;

public partial class LanguageView : BaseView
{
    private readonly LanguageViewModel _languageViewModel;

    public LanguageView(LanguageViewModel languageViewModel)
    {
        InitializeComponent();

        BindingContext = languageViewModel;
        _languageViewModel = languageViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    public void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // An empty selection, or an item that is not a Language, gives null, and null is passed on
        // as it is.
        var selectedLanguage = e.CurrentSelection.FirstOrDefault() as Language;
        _languageViewModel.languageSelectionChange(selectedLanguage);
    }
}
