/*
 * Builds the about menu and the version text shown with it. The constructor adds four rows, each
 * mapped in a dictionary to the page type it opens. A tap in the view reaches OpenItemAsync, which
 * looks the row up and navigates to the mapped page type.
 */
using System.Collections.ObjectModel;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Models;
using Syrovio.T4TField.Maui.Pages.About.Imprint;
using Syrovio.T4TField.Maui.Pages.About.Licenses;
using Syrovio.T4TField.Maui.Pages.About.Privacy;
using Syrovio.T4TField.Maui.Pages.About.TermsOfUse;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.About;

/// <summary>
/// The about menu: the app version and the pages of imprint, licences, privacy agreement and
/// terms of use.
/// </summary>
public class AboutViewModel : BaseViewModel
{
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Maps each row that Add creates to the page type opened when that row is tapped.
    /// </summary>
    private readonly Dictionary<AboutList, Type> _pages = new Dictionary<AboutList, Type>();

    public AboutViewModel(INavigationService navigationService, IInfoUtils infoUtils)
    {
        _navigationService = navigationService;
        Title = new LocalizedString(() => AppResources.About ?? "");
        // For a GetAppVersion result of 1.2.0 this gives "v1.2.0".
        AppVersion = "v" + infoUtils.GetAppVersion();

        Add(AppResources.F_ImprintTxt, "about.png", typeof(ImprintView));
        Add(AppResources.Licenses, "about.png", typeof(LicencesView));
        Add(AppResources.PrivacyAgreement, "about.png", typeof(PrivacyAgreementView));
        Add(AppResources.TermsOfUse, "about.png", typeof(TermsOfUseView));
    }

    public string AppVersion { get; }

    public ObservableCollection<AboutList> AboutItems { get; } = new ObservableCollection<AboutList>();

    /// <summary>
    /// Opens the page of the tapped entry.
    /// </summary>
    public async Task OpenItemAsync(AboutList item)
    {
        // A null row, or one that Add did not register, is skipped without navigating.
        if (item != null && _pages.TryGetValue(item, out var pageType))
        {
            await _navigationService.NavigateToPageAsync(pageType);
        }
    }

    private void Add(string name, string icon, Type pageType)
    {
        var item = new AboutList { Name = name, Icon = icon };
        // The row is mapped before it is added to the list, so every listed row has a page to
        // open.
        _pages[item] = pageType;
        AboutItems.Add(item);
    }
}
