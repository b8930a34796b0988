using CommunityToolkit.Mvvm.Input;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend.RestService.Contracts;
using Syrovio.T4TFieldBackend;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Syrovio.TFTBackend;
using LocalizationResourceManager.Maui;

namespace Syrovio.T4TField.Maui.Pages.OnlineService;

/// <summary>
///     OnlineServicesView ViewModel.
/// </summary>
public partial class OnlineServicesViewModel : ConnectionBaseViewModel
{
    /// <summary>
    /// The online services view model popup shown
    /// </summary>
    public const string IsOnlineServicesViewModelPopupShown = "IsOnlineServicesViewModelPopupShownShown";

    /// <summary>Services.</summary>
    private IRestService _restService;

    /// <summary>The settings.</summary>
    private readonly IPreferences _settings;

    private readonly INavigationService _navigationService;

    /// <summary>Initializes a new instance of the <see cref="OnlineServicesViewModel" /> class.</summary>
    /// <param name="settings">The settings.</param>
    /// <param name="restService">The rest service.</param>
    public OnlineServicesViewModel(IPreferences settings, IRestService restService, INavigationService navigationService, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        _settings = settings;
        _restService = restService;
        _navigationService = navigationService;
        base.Title = new LocalizedString(() => AppResources.F_OnlineServices ?? string.Empty);
    }

    /// <summary>Called when [active].</summary>
    [RelayCommand]
    private async Task OnActive()
    {
        _settings.Set("IsOnlineServicesActive", true);
        _settings.Set(IsOnlineServicesViewModelPopupShown, true);
        await _navigationService.GoToHomeAsync();
        //need to create instance of OnlineServiceManagerViewModel to start listen for notification configurations
        IoCProvider.Resolve<OnlineServiceManagerViewModel>();
        //import configurations after activation of online services, in case homescreen was not opened
        try
        {
            await _restService.ImportNewConfigurations();
        }
        catch (Exception e)
        {
            Logger.Exception(nameof(OnActive), e);
        }
        await _navigationService.GoToHomeAsync();
    }

    /// <summary>Called when [disable].</summary>
    [RelayCommand]
    private void OnDisable()
    {
        _settings.Set("IsOnlineServicesActive", false);
        _settings.Set(IsOnlineServicesViewModelPopupShown, true);
        _navigationService.GoToHomeAsync();
    }

    public override void Start()
    {
        base.Start();
    }
}
