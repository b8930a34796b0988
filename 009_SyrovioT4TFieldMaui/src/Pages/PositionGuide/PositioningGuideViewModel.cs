/*
 * Drives the positioning guide page. A caller passes a BTGuidePopupParameter through
 * ApplyPageParameters, and its Action is kept. On confirm, the switch state is stored under the
 * IsPositioningGuidePopupShown key, the page closes, and then that action runs.
 * ApplyPageParameters must therefore run before ConfirmCommand fires.
 */
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Pages.PositionGuide;

public class PositioningGuideViewModel : ConnectionBaseViewModel, IPageNavigation
{
    /// <summary>
    /// nameof makes the key text identical to the constant's name, so readers elsewhere can use
    /// this constant to look the flag up.
    /// </summary>
    public const string IsPositioningGuidePopupShown = nameof(IsPositioningGuidePopupShown);
    public ICommand ConfirmCommand { get; set; }
    private readonly INavigationService _navigationService;

    bool isSwitchSelected;

    public bool IsSwitchSelected
    {
        get => isSwitchSelected;
        set
        {
            isSwitchSelected = value;
            OnPropertyChanged(nameof(IsSwitchSelected));
        }
    }

    private Func<Task> _action;

    public PositioningGuideViewModel(IPreferences settings,
                                    INavigationService navigationService,
                                    IInfoUtils infoUtils,
                                    ILocalizationResourceManager resourceManager
        ):base(settings, infoUtils, resourceManager)
    {
        _navigationService = navigationService;
        Title = new LocalizedString(() => Syrovio.T4TField.Maui.Resources.AppResources.F_ProgrammingInformation);
        ConfirmCommand = new Command(OnConfirmCommand);
    }

    /// <summary>
    /// Closing is awaited before the callback, so the callback runs only after this page has left
    /// the navigation stack.
    /// </summary>
    private async void OnConfirmCommand()
    {
        if (IsSwitchSelected)
        {
            uq.Set<bool>(IsPositioningGuidePopupShown, true);
        }
        else
        {
            uq.Set<bool>(IsPositioningGuidePopupShown, false);
        }
        await _navigationService.ClosePageAsync();
        await _action.Invoke();
    }

    public override void Start()
    {
        base.Start();
    }

    #region IPageNavigation
    public void ApplyPageParameters(object parameter)
    {
        // An object that is not a BTGuidePopupParameter makes the cast yield null, and reading
        // Action then throws.
        _action = (parameter as BTGuidePopupParameter).Action;
    }
    #endregion
}

public class BTGuidePopupParameter
{
    public Func<Task> Action { get; set; }

    public BTGuidePopupParameter(bool isModal)
    {
    }
}
