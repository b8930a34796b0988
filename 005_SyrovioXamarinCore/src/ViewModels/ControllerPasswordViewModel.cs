/*
 * Screen model for viewing and changing the two passwords stored on the current controller: an
 * admin (config) password and a user password. Loading reads them from the controller through
 * CurrentControllerInfo parameters. It reads the admin password first and then, only while the
 * user section is visible, the user password and its lock flag. Loading runs again whenever the
 * controller comes back online. Every change, reset and generate command goes through
 * SetAdminPasswordAsync or SetUserPasswordAsync, which write the parameter, update the bound
 * property and, when online, save the controller record to the known-controllers store. Each
 * password is mirrored into a preview string that shows asterisks unless its show flag is set.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Splat;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
  [Permission(AppType.Control)]
  public class ControllerPasswordViewModel : ConnectionBaseViewModel
  {
    private readonly IUserDialogs _userDialogs;
    private readonly IKnownControllersDataStore _knownControllersDataStore;
    private string _adminPassword;
    private string _configPasswordPreview;
    private bool _isInfoForSetAdminPwdVisible;
    private bool _isUserPasswordLocked;
    private bool _isUserPasswordVisible;
    /// <summary>
    /// Navigation parameters, set in Start. It stays null when the screen opens without any, and
    /// that null decides whether admin reset and config-password generation ask for confirmation,
    /// and makes IsModal false.
    /// </summary>
    private Parameters _parameters;
    private bool _showConfigPassword;
    private bool _showUserPassword;
    private string _userPassword;
    private string _userPasswordPreview;

    public ControllerPasswordViewModel(
      IUserDialogs userDialogs,
      IKnownControllersDataStore knownControllersDataStore) {
      Title = AppResources.DevicePasswordTitle;
      _userDialogs = userDialogs;
      _knownControllersDataStore = knownControllersDataStore;
      // The user password section starts visible; Start hides it when the screen is opened with
      // parameters, as Show does.
      _isUserPasswordVisible = true;
    }

    public bool Connected => IsCurrentControllerOnline;

    public string AdminPassword
    {
      get => _adminPassword;
      set
      {
        _adminPassword = value;
        // Rebuilds the preview and re-reads the info flag from the parameters (false when there
        // are none). It then notifies the derived properties, because IsAdminPasswordMissing,
        // IsAdminPasswordExisting and ContinueButtonText are computed from this value and raise
        // nothing themselves.
        SetConfigPasswordPreview();
        IsInfoForSetAdminPwdVisible = _parameters?.IsInfoForSetAdminPwdVisible ?? false;
        RaisePropertyChanged(() => AdminPassword);
        RaisePropertyChanged(() => IsAdminPasswordMissing);
        RaisePropertyChanged(() => IsAdminPasswordExisting);
        RaisePropertyChanged(() => ContinueButtonText);
      }
    }

    public string UserPassword
    {
      get => _userPassword;
      set
      {
        _userPassword = value;
        SetUserPasswordPreview();
        RaisePropertyChanged(() => UserPassword);
        RaisePropertyChanged(() => IsUserPasswordExisting);
      }
    }

    public string ConfigPasswordPreview
    {
      get => _configPasswordPreview;
      set
      {
        _configPasswordPreview = value;
        RaisePropertyChanged(() => ConfigPasswordPreview);
      }
    }

    public bool IsModal => _parameters != null && _parameters.IsModal;

    public string UserPasswordPreview
    {
      get => _userPasswordPreview;
      set
      {
        _userPasswordPreview = value;
        RaisePropertyChanged(() => UserPasswordPreview);
      }
    }

    public bool ShowUserPassword
    {
      get => _showUserPassword;
      set
      {
        // The early return stops repeated toggles from rebuilding the preview; a real change
        // rebuilds it so it switches between clear text and asterisks.
        if (_showUserPassword == value) {
          return;
        }
        _showUserPassword = value;
        RaisePropertyChanged(() => ShowUserPassword);
        SetUserPasswordPreview();
      }
    }

    /// <summary>
    /// True only while the user section is shown and the running app type is Config.
    /// </summary>
    public bool LockUserPasswordVisible
      => IsUserPasswordVisible && Syrovio.AppType == AppType.Config;

    public bool ShowConfigPassword
    {
      get => _showConfigPassword;
      set
      {
        if (_showConfigPassword == value) {
          return;
        }
        _showConfigPassword = value;
        RaisePropertyChanged(() => ShowConfigPassword);
        SetConfigPasswordPreview();
      }
    }

    /// <summary>
    /// Example: admin password "abc" gives Continue; a null or empty password gives Skip.
    /// </summary>
    public string ContinueButtonText
      => IsAdminPasswordExisting ? AppResources.Continue : AppResources.Skip;

    public bool IsUserPasswordLocked
    {
      get => _isUserPasswordLocked;
      set
      {
        if (_isUserPasswordLocked == value) {
          return;
        }
        // The field is updated first, so the getter reports the new value at once. The controller
        // write is started without awaiting, and PropertyChanged is raised only when it finishes.
        // By then LockUserPasswordAsync may have restored the old value after a failure, and the
        // UI reads that reverted state.
        _isUserPasswordLocked = value;
        LockUserPasswordAsync(_isUserPasswordLocked)
          .ContinueWith(antecedentTask => RaisePropertyChanged(() => IsUserPasswordLocked));
      }
    }

    public bool IsUserPasswordVisible
    {
      get => _isUserPasswordVisible;
      set
      {
        _isUserPasswordVisible = value;
        RaisePropertyChanged(() => IsUserPasswordVisible);
      }
    }

    public bool IsInfoForSetAdminPwdVisible
    {
      get => _isInfoForSetAdminPwdVisible;
      set
      {
        _isInfoForSetAdminPwdVisible = value;
        RaisePropertyChanged(() => IsInfoForSetAdminPwdVisible);
      }
    }

    public bool IsAdminPasswordMissing => string.IsNullOrEmpty(AdminPassword);

    public bool IsAdminPasswordExisting => !string.IsNullOrEmpty(AdminPassword);

    public bool IsUserPasswordExisting => !string.IsNullOrEmpty(UserPassword);

    /// <summary>
    /// Each get builds a new Command that wraps the matching async method.
    /// </summary>
    public ICommand ChangeAdminPasswordCommand => new Command(async () => await ChangeAdminPasswordAsync());

    public ICommand ResetAdminPasswordCommand => new Command(async () => await ResetAdminPasswordAsync());

    public ICommand GenerateNewConfigPasswordCommand => new Command(async () => await GenerateNewConfigPasswordAsync());

    public ICommand GenerateNewUserPasswordCommand => new Command(async () => await GenerateNewUserPasswordAsync());

    public ICommand ResetUserPasswordCommand => new Command(async () => await ResetUserPasswordAsync());

    public ICommand ChangeUserPasswordCommand => new Command(async () => await ChangeUserPasswordAsync());

    public ICommand ExitCommand => new Command(GoBackHome);

    private async Task LockUserPasswordAsync(bool lockPassword)
    {
      try {
        await CurrentControllerInfo
          .GetParameter<bool>(x => x.UserPasswordLocked)
          .SetAsync(lockPassword);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(LockUserPasswordAsync));
        // Restores the previous state on failure. The field is set directly so the setter does not
        // send another write, and the setter's continuation raises the notification.
        _isUserPasswordLocked = !lockPassword;
      }
    }

    private void SetConfigPasswordPreview()
    {
      // Example: with show off, "abc" becomes "***"; with show on, the preview equals the
      // password; a null or empty password gives an empty preview.
      if (_showConfigPassword) {
        ConfigPasswordPreview = AdminPassword;
      }
      else {
        ConfigPasswordPreview = !string.IsNullOrEmpty(AdminPassword)
          ? new string('*', AdminPassword.Length)
          : string.Empty;
      }
    }

    private void SetUserPasswordPreview()
    {
      // Same masking as SetConfigPasswordPreview, applied to UserPassword and driven by
      // ShowUserPassword.
      if (_showUserPassword) {
        UserPasswordPreview = UserPassword;
      }
      else {
        UserPasswordPreview = !string.IsNullOrEmpty(UserPassword)
          ? new string('*', UserPassword.Length)
          : string.Empty;
      }
    }

    public override void Start()
    {
      base.Start();
      // Without a class parameter the screen keeps its constructor defaults: the user section
      // stays visible and _parameters stays null.
      if (ClassParameter == null) {
        return;
      }
      _parameters = (Parameters)ClassParameter;
      // Opening with parameters hides the user section, so LoadFromDeviceAsync then skips reading
      // the user password and lock flag.
      IsUserPasswordVisible = false;

      IsInfoForSetAdminPwdVisible = _parameters.IsInfoForSetAdminPwdVisible;
    }

    public override async void Loaded()
    {
      base.Loaded();
      // Both loaders catch and track their own exceptions, so a failed read only leaves the
      // previous values in place.
      await LoadFromDeviceAsync();
    }

    public async Task LoadFromDeviceAsync()
    {
      // Admin password first, then the user password; the user read depends on
      // IsUserPasswordVisible, which Start may have cleared.
      await LoadAdminPasswordAsync();
      if (IsUserPasswordVisible) {
        await LoadUserPasswordAsync();
      }
    }

    private async Task LoadAdminPasswordAsync()
    {
      try {
        // The loading overlay is hidden in finally, so a failed read does not leave it on screen;
        // on failure AdminPassword keeps its previous value.
        _userDialogs.ShowLoading(AppResources.PleaseWait);
        string password = await CurrentControllerInfo
          .GetParameter<string>(x => x.AdminPassword)
          .GetAsync();
        AdminPassword = password;
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(LoadAdminPasswordAsync));
      }
      finally {
        _userDialogs.HideLoading();
      }
    }

    private async Task LoadUserPasswordAsync()
    {
      try {
        _userDialogs.ShowLoading(AppResources.PleaseWait);
        string password = await CurrentControllerInfo
          .GetParameter<string>(x => x.UserPassword)
          .GetAsync();
        UserPassword = password;

        bool isLocked = await CurrentControllerInfo
          .GetParameter<bool>(x => x.UserPasswordLocked)
          .GetAsync();
        // This goes through the setter. If the read value differs from the field, the setter
        // writes it back to the controller and raises later. If it is equal, the setter returns
        // early, which is why the notifications are raised explicitly below.
        IsUserPasswordLocked = isLocked;

        RaisePropertyChanged(() => IsUserPasswordLocked);
        RaisePropertyChanged(() => IsUserPasswordVisible);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(LoadUserPasswordAsync));
      }
      finally {
        _userDialogs.HideLoading();
      }
    }

    protected override async void OnActiveControllerConnectionStateChangedAsync(
      ControllerConnectionStateMessage controllerConnectionStateMessage)
    {
      base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
      // Only the Online state triggers a reload, so coming back online refreshes the passwords;
      // Unreachable and Offline leave the shown values as they are.
      switch (CurrentDeviceState) {
        case ControllerState.Unreachable:
        case ControllerState.Offline:
          break;
        case ControllerState.Online:
          await LoadFromDeviceAsync();
          break;
      }
    }

    #region Administratör-Password

    public async Task ChangeAdminPasswordAsync()
    {
      // The prompt opens filled with the current admin password, shown as clear text if
      // ShowConfigPassword is on.
      PromptConfig config = GetAdminPasswordPromptConfig(_showConfigPassword);
      bool ok = await ChangePasswordAsync(config);
      if (!ok) {
        return;
      }
      try {
        // After ChangePasswordAsync accepts the input, config.Text holds the checked text; a
        // failed write is only tracked as a warning.
        await SetAdminPasswordAsync(config.Text);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(ChangeAdminPasswordAsync));
      }
    }

    public async Task ResetAdminPasswordAsync()
    {
      try {
        // Confirmation is asked only when the screen has no parameters; when opened through Show,
        // the reset happens directly.
        if (_parameters == null) {
          bool confirm = await _userDialogs.ConfirmAsync(
            AppResources.ResetPasswordMessage, AppResources.ResetPassword,
            AppResources.Ok, AppResources.Cancel);
          if (!confirm) {
            return;
          }
        }
        // Resetting writes an empty string, which makes IsAdminPasswordMissing true and the button
        // text Skip.
        await SetAdminPasswordAsync(string.Empty);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(ResetAdminPasswordAsync));
      }
    }

    private async Task SetAdminPasswordAsync(string password)
    {
      // Passwords longer than ten characters are refused with an alert and nothing is written; an
      // 11-character string, for example, returns here.
      if (password.Length > 10) {
        await _userDialogs.AlertAsync(AppResources.PasswordTooLong);
        return;
      }

      // The controller write comes before the local update, so if it throws, the property keeps
      // its old value and the exception reaches the caller's catch.
      await CurrentControllerInfo
        .GetParameter<string>(x => x.AdminPassword)
        .SetAsync(password);
      AdminPassword = password;

      // The known-controllers record is updated only while online, after the controller has
      // accepted the value.
      if (IsCurrentControllerOnline) {
        await _knownControllersDataStore.SaveOrUpdateAsync(CurrentControllerInfo);
      }
    }

    private async Task GenerateNewConfigPasswordAsync()
    {
      try {
        if (_parameters == null) {
          bool confirm = await GetGenerateNewPasswordConfirmationAsync();
          if (!confirm) {
            return;
          }
        }
        // Writes a generated readable password, then turns ShowConfigPassword on so the new value
        // is shown unmasked.
        await SetAdminPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());
        ShowConfigPassword = true;
        RaisePropertyChanged(() => IsAdminPasswordMissing);
        RaisePropertyChanged(() => IsAdminPasswordExisting);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(GenerateNewConfigPasswordAsync));
      }
    }

    #endregion

    #region Anwender-Password

    private async Task GenerateNewUserPasswordAsync()
    {
      try {
        // Unlike the config-password variant, this confirmation is asked whether or not
        // _parameters is set.
        bool confirm = await GetGenerateNewPasswordConfirmationAsync();
        if (!confirm) {
          return;
        }
        await SetUserPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());
        ShowUserPassword = true;
        RaisePropertyChanged(() => IsUserPasswordExisting);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(GenerateNewUserPasswordAsync));
      }
    }

    private Task<bool> GetGenerateNewPasswordConfirmationAsync()
      => _userDialogs.ConfirmAsync(
        AppResources.GenerateNewPasswordMessage, AppResources.GeneratePassword,
        AppResources.Ok, AppResources.Cancel);

    private async Task ResetUserPasswordAsync()
    {
      try {
        bool confirm = await _userDialogs.ConfirmAsync(
          AppResources.ResetUserPasswordMessage, AppResources.ResetPassword,
          AppResources.Ok, AppResources.Cancel);
        if (!confirm) {
          return;
        }
        // An empty string clears the user password on the controller.
        await SetUserPasswordAsync(string.Empty);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(ResetUserPasswordAsync));
      }
    }

    public async Task ChangeUserPasswordAsync()
    {
      PromptConfig config = GetUserPasswordPromptConfig(_showUserPassword);
      bool ok = await ChangePasswordAsync(config);
      if (!ok)
        return;

      try {
        await SetUserPasswordAsync(config.Text);
      }
      catch (Exception e) {
        Track.TrackWarning(e, nameof(ControllerPasswordViewModel), nameof(ChangeUserPasswordAsync));
      }
    }

    /// <summary>
    /// Mirrors SetAdminPasswordAsync for the UserPassword parameter: the same ten-character limit,
    /// the same write-then-update order and saving only while online.
    /// </summary>
    private async Task SetUserPasswordAsync(string password)
    {
      if (password.Length > 10) {
        await _userDialogs.AlertAsync(AppResources.PasswordTooLong);
        return;
      }

      await CurrentControllerInfo
        .GetParameter<string>(x => x.UserPassword)
        .SetAsync(password);
      UserPassword = password;

      if (IsCurrentControllerOnline) {
        await _knownControllersDataStore.SaveOrUpdateAsync(CurrentControllerInfo);
      }
    }

    #endregion

    #region Helper

    private PromptConfig GetAdminPasswordPromptConfig(bool showPassword)
    {
      PromptConfig config = CreatePasswordPromptConfig(showPassword);
      config.Text = AdminPassword;
      config.Title = AppResources.DeviceAdminPassword;
      config.Placeholder = AppResources.DeviceAdminPasswordPlaceHolder;
      return config;
    }

    private PromptConfig GetUserPasswordPromptConfig(bool showPassword)
    {
      PromptConfig config = CreatePasswordPromptConfig(showPassword);
      config.Text = UserPassword;
      config.Title = AppResources.DeviceUserPassword;
      config.Placeholder = AppResources.DeviceUserPasswordPlaceHolder;
      return config;
    }

    /// <summary>
    /// InputType.Password hides the typing in the dialog and Default shows it, following the show
    /// flag the caller passes in.
    /// </summary>
    private static PromptConfig CreatePasswordPromptConfig(bool showPassword) => new PromptConfig
    {
      CancelText = AppResources.Cancel,
      OkText = AppResources.Ok,
      InputType = showPassword ? InputType.Default : InputType.Password
    };

    /// <summary>
    /// Prompts again with the same config until the input is accepted or cancelled. It returns
    /// false on cancel, and true with the accepted text left in config.Text.
    /// </summary>
    private async Task<bool> ChangePasswordAsync(PromptConfig config)
    {
      while (true) {
        PromptResult promptResult = await _userDialogs.PromptAsync(config);
        if (!promptResult.Ok) {
          return false;
        }

        // If filtering through GetOnlyAsciiSuportedString changes the text, the input holds
        // characters that are not allowed. The prompt then repeats with an error message and keeps
        // the entered text for editing.
        string textOnarUsableCharacters = Utils.Utils.GetOnlyAsciiSuportedString(promptResult.Text);
        if (promptResult.Text != textOnarUsableCharacters) {
          config.OnAction = null;
          config.Message = AppResources.PasswordNotAllowedCharacter;
          config.Text = promptResult.Text;
          continue;
        }

        config.Text = textOnarUsableCharacters;
        // The byte length from StringToBytes is checked against 16. An input that converts to 17
        // bytes reopens the prompt with the too-long message and an empty field.
        bool tooLong = Utils.Utils.StringToBytes(config.Text).Length > 16;
        if (!tooLong) {
          break;
        }
        config.OnAction = null;
        config.Message = AppResources.PasswordTooLong;
        config.Text = string.Empty;
      }
      return true;
    }

    #endregion

    /// <summary>
    /// Opens the screen non-modally with the info flag set, so Start takes the parameter path: the
    /// user section is hidden, and admin reset and config generation skip confirmation.
    /// </summary>
    public static void Show(BaseViewModel hostViewModel)
    {
      var parameters = new Parameters(false) { IsInfoForSetAdminPwdVisible = true };
      hostViewModel.ShowViewModel<ControllerPasswordViewModel>(parameters);
    }

    /// <summary>
    /// Passes the modal flag to the base parameter type and holds the flag that
    /// IsInfoForSetAdminPwdVisible is copied from.
    /// </summary>
    private class Parameters : BaseViewModelParameter
    {
      public Parameters(bool isModal) : base(isModal)
      {
      }

      public bool IsInfoForSetAdminPwdVisible { get; set; }
    }
  }
}
