/*
 * View model for the liability warning page, whose confirm command records the confirmation in
 * preferences and then navigates home.
 */
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.Liability;

public partial class LiabilityViewModel : ConnectionBaseViewModel
{
    /// <summary>
    /// Preference key under which OnConfirm stores true.
    /// </summary>
    public const string IsLiabilityPopupShown = "IsLiabilityPopupShown";

    private readonly INavigationService _navigationService;

    public LiabilityViewModel(IPreferences settings, INavigationService navigationService, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        _navigationService = navigationService;
        // The title is resolved through the localized resource and falls back to an empty string
        // when the resource is null.
        Title = new LocalizedString(() => AppResources.F_LiabilityWarning ?? "");
    }

    [RelayCommand]
    private void OnConfirm()
    {
        Preferences.Set(IsLiabilityPopupShown, true);
        _navigationService.GoToHomeAsync();
    }

    public override void Start()
    {
        base.Start();
    }
}
