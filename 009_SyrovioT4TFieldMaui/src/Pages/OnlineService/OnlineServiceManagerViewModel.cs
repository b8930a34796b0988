/*
 * Lets the user toggle online services and import configurations from the server, keeping the
 * switch state and last-update text in device preferences so they persist. The import command
 * checks a stored in-progress flag, raises the busy property around the REST call, then navigates
 * home. HTTP failures are shown in dialogs and reset the busy state.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.RestService.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;

namespace Syrovio.T4TField.Maui.Pages.OnlineService;

public partial class OnlineServiceManagerViewModel : ConnectionBaseViewModel
{
    public const string IsOnlineServicesViewModelPopupShown = "IsOnlineServicesViewModelPopupShownShown";
    private readonly IRestService _restService;
    protected IUserDialogs _userDialogs;
    private readonly INavigationService _navigationService;
    [ObservableProperty]
    public LocalizedString title;
    private bool isSwitchSelected;
    private bool isImportingNewConfigurations;

    public OnlineServiceManagerViewModel(
        IPreferences settings,
        INavigationService navigationService,
        IRestService restService,
        IUserDialogs userDialogs,
        IInfoUtils infoUtils,
        ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        _restService = restService;
        _userDialogs = userDialogs;
        _navigationService = navigationService;
        // The title is built from a delegate over the resource string, so its text is looked up in
        // the localized resources.
        Title = new(() => Resources.AppResources.F_OnlineServices);
        // Both backing fields are seeded from preferences and default to false when a key was
        // never written.
        isSwitchSelected = Preferences.Default.Get<bool>("IsOnlineServicesActive", false);
        isImportingNewConfigurations = Preferences.Default.Get<bool>("isImportingNewConfigurations", false);
    }
    public bool IsSwitchSelected
    {
        get => isSwitchSelected;
        set
        {
            isSwitchSelected = value;
            Preferences.Default.Set<bool>("IsOnlineServicesActive", value);
            OnPropertyChanged();
        }
    }
    public string LastUpdateDate
    {
        // Each read goes straight to preferences and yields an empty string until a value is
        // stored.
        get => Preferences.Default.Get<string>("LastUpdateOnlineServices", "");
        set
        {
            Preferences.Default.Set<string>("LastUpdateOnlineServices", value);
            OnPropertyChanged();
        }
    }

    public bool IsImportingNewConfigurations
    {
        get => isImportingNewConfigurations;
        set
        {
            isImportingNewConfigurations = value;
            OnPropertyChanged();
        }
    }

    [RelayCommand]
    public async Task OnActive()
    {
        try 
        {
            // The guard reads the stored flag, not the property; the property only shows the
            // running import to the view.
            if (!Preferences.Default.Get<bool>("isImportingNewConfigurations", false))
            {
                IsImportingNewConfigurations = true;
                await _restService.ImportNewConfigurations();
                IsImportingNewConfigurations = false;
                // Navigation home happens only after the import returns without throwing.
                await _navigationService.GoToHomeAsync();
            }
            else
            {
                await _userDialogs.AlertAsync("Import has already started!");
            }
        }
        catch (HttpRequestException e)
        {
            // A socket error code of 10065 under the HTTP failure gets the localized
            // connection-error text, and any other HTTP failure shows its own message.
            if (e.InnerException is SocketException && ((SocketException)e.InnerException).ErrorCode == 10065)
            {
                _userDialogs.Alert(Resources.AppResources.F_ConnectionError);
            }
            else
            {
                _userDialogs.Alert(e.Message);
            }

            // Both the stored flag and the property are cleared so the view leaves its busy state
            // and a later attempt passes the guard.
            Preferences.Default.Set<bool>("isImportingNewConfigurations", false);
            IsImportingNewConfigurations = false;
        }
    }

    public override void Start()
    {
         base.Start();
    }

    public override void Close()
    {
        base.Close();
    }
}
