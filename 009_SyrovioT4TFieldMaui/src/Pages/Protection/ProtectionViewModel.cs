/*
 * Manages the list of stored service keys and which one is current, the current choice being kept
 * as an id under the "CurrentServicePasswordID" preference. UpdateProtectionList rebuilds the
 * bound collection from the password service and marks the entry whose id matches that preference.
 * Add, edit and delete flows run through confirmation dialogs and the AddNewServiceCodeViewModel
 * popup, and every one of them ends by rebuilding the list. Start and Resumed also reload it, so
 * the page reflects storage whenever it is shown.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.AddNewService;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.PasswordService.Contracts;

namespace Syrovio.T4TField.Maui.Pages.Protection;

public partial class ProtectionViewModel : ConnectionBaseViewModel
{
    private readonly IUserDialogs _userDialogs;
    private readonly IPasswordService _passwordService;
    private Func<PasswordEntry, Task<bool>> _authenticationFunc;

    public LocalizedString LbAddServiceKeyButton { get; } = new LocalizedString(() => AppResources.F_ProtectionAddServiceCodeBtn);

    private readonly IPopupService _popupService;
    public ObservableCollection<PasswordEntryViewModel> ProtectionListItemSource { get; private set; } = new ObservableCollection<PasswordEntryViewModel>();

    public ProtectionViewModel(IUserDialogs userDialogs, IPasswordService passwordService, IPopupService popupService, Microsoft.Maui.Storage.IPreferences settings
        , IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        this._userDialogs = userDialogs;
        this._passwordService = passwordService;
        this._popupService = popupService;
        Title = new LocalizedString(() => AppResources.F_Navigation_Protection);
    }

    public async Task UpdateProtectionList()
    {
        var passwordEntries = new ObservableCollection<PasswordEntry>(await _passwordService.Query());
        // The value -999 serves both as the default and as the cleared value, so no entry is
        // marked selected unless an entry's id is -999.
        var currentPasswordId = Preferences.Get("CurrentServicePasswordID", -999);
        // The collection is cleared and refilled in place rather than replaced, because its setter
        // is private and the bound view keeps the same instance.
        ProtectionListItemSource.Clear();
        foreach (var passwordEntry in passwordEntries)
        {
            // Every row gets the same select, delete and update callbacks, so actions on a row
            // come back to this view model with that row's entry.
            var newPasswordEntry = new PasswordEntryViewModel(passwordEntry, SelectPassword, null, OnDeletePasswordCommand, OnUpdatePasswordCommand);

            if (passwordEntry.Id == currentPasswordId)
            {
                newPasswordEntry.SetSelected(true);
                newPasswordEntry.IsSelected = true;
            }

            ProtectionListItemSource.Add(newPasswordEntry);
        }
    }

    /// <summary>
    /// The stored id is set to the tapped entry first, then reset to -999 if the item reports
    /// itself as not selected, so tapping a selected row can leave no current key.
    /// </summary>
    private async void SelectPassword(ListItemViewModel listItemViewModel)
    {
        var protectionItemViewModel = listItemViewModel as PasswordEntryViewModel;
        if (protectionItemViewModel is null)
            return;

        // Rows are matched by Name, so rows sharing the tapped row's name keep their selection and
        // arrow.
        this.DeselectAllItem(protectionItemViewModel.Name);
        Preferences.Set("CurrentServicePasswordID", protectionItemViewModel.PasswordEntry.Id);
        if (!protectionItemViewModel.IsSelected)
        {
            this.ClearCurrentServicePassword();
            protectionItemViewModel.SetSelected(false);
        }
    }

    private void ClearCurrentServicePassword()
    {
        Preferences.Set("CurrentServicePasswordID", -999);
    }

    private void DeselectAllItem(string name)
    {
        foreach (var item in this.ProtectionListItemSource)
        {
            if (!item.Name.Equals(name))
            {
                item.SetSelected(false);
                item.SetHasArrow(false);
            }
        }
    }

    private async void OnDeletePasswordCommand(PasswordEntry passwordEntry)
    {
        // Nothing is deleted unless the user confirms the dialog.
        var answer = await this._userDialogs.ConfirmAsync(AppResources.F_DeletePasswordConfirmationMessage + ": " + passwordEntry.Label + "?");
        if (answer)
        {
            Logger.Trace($"ProtectionViewModel.OnDeletePasswordCommand(): deleteing key {passwordEntry.Label}");
            await this._passwordService.Delete(passwordEntry);
            // The current key is cleared after any delete, even when the deleted entry was not the
            // current one.
            this.ClearCurrentServicePassword();
            await this.UpdateProtectionList();
        }
    }

    private void OnUpdatePasswordCommand(PasswordEntry passwordEntry)
    {
        Logger.Trace($"ProtectionViewModel.OnUpdatePasswordCommand(): deleteing key {passwordEntry.Label}");
        // The same popup is used for adding and editing, and the action it runs on save decides
        // which of the two happens.
        this._popupService.ShowPopup<AddNewServiceCodeViewModel>(viewModel =>
        {
            viewModel.Title = new LocalizedString(() => AppResources.F_updateSeviceCodePopLabel);
            viewModel.SelectedItem = passwordEntry;
            viewModel.ProgrammingAction = OnUpdateNewServiceCodeAsync;
        });
    }

    [RelayCommand]
    public async void OnAddServiceKey()
    {
        // Making sure the service provider list is loaded !
        await this.UpdateProtectionList();
        this._popupService.ShowPopup<AddNewServiceCodeViewModel>(viewModel =>
        {
            viewModel.Title = new LocalizedString(() => AppResources.F_addSeviceCodePopLabel);
            viewModel.SelectedItem = null;
            viewModel.ProgrammingAction = OnAddNewServiceCodeAsync;
        });
    }

    [RelayCommand]
    public async void OnItemClick(PasswordEntry passwordEntry)
    {
        Logger.Trace($"ProtectionViewModel.OnItemClickCommand(): tapped on key {passwordEntry.Label}");

        //set the current Service passwood id.
        Preferences.Set("CurrentServicePasswordID", passwordEntry.Id);

        // When an authentication function is set and returns true, Close is called, and when it
        // returns false an alert is shown; without the function the tap only stores the id.
        if (_authenticationFunc is not null)
        {
            if (await _authenticationFunc(passwordEntry)) 
                Close();
            else
            {
                await _userDialogs.AlertAsync(AppResources.AuthenticationFailed);
            }
        }
    }
    public async void OnAddNewServiceCodeAsync(PasswordEntry passwordEntry)
    {
        var alreadyExist = false;
        // Labels are compared with the exact-match == operator, so "Pump" and "pump" both count as
        // new; a duplicate only shows an alert, and the list is reloaded in either case.
        foreach (var item in await this._passwordService.Query())
        {
            if (item.Label == passwordEntry.Label)
            {
                alreadyExist = true;
            }
        }
        if (alreadyExist)
        {
            await this._userDialogs.AlertAsync(AppResources.F_ServiceKeyAlreadyUsed, AppResources.F_DialogProgrammingErrorTitle);
        }
        else
        {
            await this._passwordService.Insert(passwordEntry);
        }

        await this.UpdateProtectionList();
    }

    public async void OnUpdateNewServiceCodeAsync(PasswordEntry passwordEntry)
    {
        var alreadyExist = false;
        // The edited entry is excluded by its Id, so keeping its own label passes, while taking
        // another entry's label is refused.
        foreach (var item in (await this._passwordService.Query()).Where(p => p.Id != passwordEntry.Id))
        {
            if (item.Label == passwordEntry.Label)
            {
                alreadyExist = true;
            }
        }
        if (alreadyExist)
        {
            await this._userDialogs.AlertAsync(AppResources.F_ServiceKeyAlreadyUsed, AppResources.F_DialogProgrammingErrorTitle);
        }
        else
        {
            await this._passwordService.Update(passwordEntry);
        }

        await this.UpdateProtectionList();
    }

    public override async void Start()
    {
        // The list is loaded before base.Start runs.
        await this.UpdateProtectionList();
        base.Start();
    }

    public override async void Resumed()
    {
        // The base resume logic runs first, then the keys are reloaded so changes made while the
        // page was away appear.
        base.Resumed();

        Logger.Trace("ProtectionViewModel.Resumed(): loading service keys ...");
        await this.UpdateProtectionList();
    }
}
