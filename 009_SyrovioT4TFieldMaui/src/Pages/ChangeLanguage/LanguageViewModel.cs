/*
 * Offers a fixed list of six UI languages and applies the user's choice to the localization
 * resource manager. The constructor fills the list and marks the entry matching the manager's
 * current culture. When the view reports a choice, languageSelectionChange clears every flag,
 * marks the chosen entry and switches the manager's culture. It then navigates back and only
 * afterwards sends a LanguageChangedMessage.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Models;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.T4TField.Messaging.Events;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Storage;
using System;

namespace Syrovio.T4TField.Maui.Pages.ChangeLanguage;

public class LanguageViewModel : ConnectionBaseViewModel
{
    public ObservableCollection<Language> LanguagesList { get; private set; } = new();
    private readonly INavigationService _navigationService;
    private readonly IUserDialogs _userDialogs;

    public LanguageViewModel(
        ILocalizationResourceManager resourceManager,
        IUserDialogs userDialogs,
        IPreferences settings,
        IInfoUtils infoUtils,
        INavigationService navigationService
    ) : base(settings, infoUtils, resourceManager)
    {
        _navigationService = navigationService;
        _userDialogs = userDialogs;

        // The title text comes from a lambda that reads the localized resource, and a null
        // resource becomes an empty string.
        Title = new LocalizedString(() => Resources.AppResources.F_ChangeLanguage ?? ""
);

        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("en") });
        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("de") });
        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("es") });
        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("fr") });
        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("it") });
        LanguagesList.Add(new Language { CultureInfo = new CultureInfo("zh") });

        SetCurrentLanguage();
    }

    private void SetCurrentLanguage()
    {
        var currentLanguage = _resourceManager.CurrentCulture;
        // Entries are matched by comparing their culture name with the current culture's
        // two-letter code, so a current culture of de-DE gives "de" and marks the German entry;
        // with no match, nothing is marked.
        var language = LanguagesList.FirstOrDefault(lang => lang.CultureInfo.Name == currentLanguage.TwoLetterISOLanguageName);
        if (language != null)
        {
            language.IsSelected = true;
        }
    }

    public async void languageSelectionChange(Language selectedLanguage)
    {
        // Clearing every flag before setting the new one leaves at most one entry selected.
        foreach (var language in LanguagesList)
        {
            language.IsSelected = false;
        }

        selectedLanguage.IsSelected = true;
        _resourceManager.CurrentCulture = new CultureInfo(selectedLanguage.CultureInfo.Name);

        await _navigationService.NavigateBackAsync();

        // This message is sent only after NavigateBackAsync has completed.
        WeakReferenceMessenger.Default.Send(new LanguageChangedMessage(this));
    }
}
