/*
 * Shows and changes the admin (config) and user passwords of the current controller. Passwords are
 * masked as "****" until the matching Show toggle is set. New passwords come from a prompt loop
 * that accepts only ASCII-supported text of at most 16 bytes. Every change goes through
 * SetAdminPasswordAsync or SetUserPasswordAsync, which set the parameter on CurrentControllerInfo,
 * store the controller among known controllers when online, and refresh all bindings. When opened
 * through Show, the view runs in setup mode: the user password section is hidden, the admin hint
 * is shown, admin reset and generate skip their confirmation, and exit may return home.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class ControllerPasswordViewModel : ConnectionBaseViewModel
    {
        private readonly IKnownControllersDataStore _knownControllersDataStore;

        private string _adminPassword;

        private string _configPasswordPreview;

        private bool _isInfoForSetAdminPwdVisible;

        private bool _isUserPasswordLocked;

        private bool _isUserPasswordVisible;

        /// <summary>
        /// Null unless the view was opened with Parameters, which is private, so it can only come
        /// from Show. Several commands branch on whether it is set.
        /// </summary>
        private Parameters _parameters;

        private bool _showConfigPassword;

        private bool _showUserPassword;

        private string _userPassword;

        private string _userPasswordPreview;

        public ControllerPasswordViewModel(IKnownControllersDataStore knownControllersDataStore)
        {
            Title = AppResources.DevicePasswordTitle;

            _knownControllersDataStore = knownControllersDataStore;
            // This default holds for views opened without parameters. Start hides the user
            // password section when parameters are given.
            _isUserPasswordVisible = true;
        }

        public bool Connected => IsCurrentControllerOnline;

        /// <summary>
        /// The mask is always four asterisks, whatever the password's length. When shown, the value
        /// is null if there is no current controller.
        /// </summary>
        public string ConfigPasswordPreview => ShowConfigPassword ? CurrentControllerInfo?.AdminPassword : "****";

        public string UserPasswordPreview => ShowUserPassword ? CurrentControllerInfo?.UserPassword : "****";

        public bool IsModal => _parameters != null && _parameters.IsModal;

        public bool ShowUserPassword
        {
            get => _showUserPassword;
            set
            {
                if (_showUserPassword != value)
                {
                    _showUserPassword = value;
                    RaisePropertyChanged(nameof(ShowUserPassword));
                    RaisePropertyChanged(nameof(UserPasswordPreview));
                }
            }
        }

        /// <summary>
        /// The lock switch appears only in the config app and only while the user password section
        /// is visible.
        /// </summary>
        public bool LockUserPasswordVisible => IsUserPasswordVisible && Syrovio.AppType == AppType.Config;

        public bool ShowConfigPassword
        {
            get => _showConfigPassword;
            set
            {
                if (_showConfigPassword != value)
                {
                    _showConfigPassword = value;
                    RaisePropertyChanged(nameof(ShowConfigPassword));
                    RaisePropertyChanged(nameof(ConfigPasswordPreview));
                }
            }
        }

        /// <summary>
        /// Reads Skip while the controller has no admin password, so setting one stays optional.
        /// </summary>
        public string ContinueButtonText => !IsAdminPasswordExisting ? AppResources.Skip : AppResources.Continue;

        /// <summary>
        /// The getter always reads the controller's value, so the setter stores nothing itself. It
        /// starts the write without awaiting it and raises the change when the task ends, letting
        /// the binding re-read the real state. That state stays at the old value if the write
        /// failed.
        /// </summary>
        public bool IsUserPasswordLocked
        {
            get => CurrentControllerInfo != null && CurrentControllerInfo.UserPasswordLocked;
            set
            {
                if (CurrentControllerInfo.UserPasswordLocked == value)
                    return;

                LockUserPasswordAsync(value)
                    .ContinueWith(antecedentTask => RaisePropertyChanged(nameof(IsUserPasswordLocked)));
            }
        }

        public bool IsUserPasswordVisible
        {
            get => _isUserPasswordVisible;
            set
            {
                _isUserPasswordVisible = value;
                RaisePropertyChanged(nameof(IsUserPasswordVisible));
            }
        }

        public bool IsInfoForSetAdminPwdVisible
        {
            get => _isInfoForSetAdminPwdVisible;
            set
            {
                _isInfoForSetAdminPwdVisible = value;
                RaisePropertyChanged(nameof(IsInfoForSetAdminPwdVisible));
            }
        }

        public bool IsAdminPasswordMissing => string.IsNullOrEmpty(CurrentControllerInfo?.AdminPassword);

        public bool IsAdminPasswordExisting => !string.IsNullOrEmpty(CurrentControllerInfo?.AdminPassword);

        public bool IsUserPasswordExisting => !string.IsNullOrEmpty(CurrentControllerInfo?.UserPassword);

        /// <summary>
        /// Each read of these properties creates a new Command that wraps the matching async
        /// method.
        /// </summary>
        public ICommand ChangeAdminPasswordCommand => new Command(async () => { await ChangeAdminPasswordAsync(); });

        public ICommand ResetAdminPasswordCommand => new Command(async () => { await ResetAdminPasswordAsync(); });

        public ICommand GenerateNewConfigPasswordCommand => new Command(async () => { await GenerateNewConfigPasswordAsync(); });

          public ICommand GenerateNewUserPasswordCommand => new Command(async () => { await GenerateNewUserPasswordAsync(); });

          public ICommand ResetUserPasswordCommand => new Command(async () => { await ResetUserPasswordAsync(); });

        public ICommand ChangeUserPasswordCommand => new Command(async () => { await ChangeUserPasswordAsync(); });

        public ICommand ExitCommand => new Command(OnExit);

        /// <summary>
        /// Goes home only when Show asked for it; otherwise it just closes this view.
        /// </summary>
        private void OnExit()
        {
            if (_parameters != null && _parameters.ShallGoBackHomeOnExit)
            {
                GoBackHome();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Failures are tracked and not rethrown, so the continuation in IsUserPasswordLocked still
        /// runs and the switch falls back to the controller's actual value.
        /// </summary>
        private async Task LockUserPasswordAsync(bool lockPassword)
        {
            try
            {
                await CurrentControllerInfo.GetParameter<bool>(x => x.UserPasswordLocked).SetAsync(lockPassword);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e);
            }
        }

        /// <summary>
        /// Without a parameter the constructor defaults stay: the user password section is visible
        /// and the admin hint is hidden.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (ClassParameter == null)
                return;

            _parameters = (Parameters) ClassParameter;

            IsUserPasswordVisible = false;
            IsInfoForSetAdminPwdVisible = _parameters.IsInfoForSetAdminPwdVisible;
        }

        /// <summary>
        /// config carries the accepted text out of ChangePasswordAsync, so config.Text holds the
        /// validated password when it returns true. The prompt starts with the current password,
        /// shown in clear only if ShowConfigPassword is set. Write failures are tracked but not
        /// shown to the user.
        /// </summary>
        public async Task ChangeAdminPasswordAsync()
        {
            var config = GetAdminPasswordPromptConfig(_showConfigPassword);

            if (await ChangePasswordAsync(config))
            {
                try
                {
                    await SetAdminPasswordAsync(config.Text);
                }
                catch (Exception e)
                {
                    Track.TrackWarning(e);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation only when opened without parameters; from Show the reset runs at
        /// once. The empty password makes IsAdminPasswordMissing true and switches the continue
        /// button to Skip.
        /// </summary>
        public async Task ResetAdminPasswordAsync()
        {
            try
            {
                if (_parameters == null)
                {
                    var result = await UserDialogs.ConfirmAsync(AppResources.ResetPasswordMessage, AppResources.ResetPassword, AppResources.Ok, AppResources.Cancel);

                    if (!result)
                        return;
                }

                await SetAdminPasswordAsync(string.Empty);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e);
            }
        }

        /// <summary>
        /// The controller is written first, so if that throws, storing and refreshing are skipped.
        /// The controller is stored only while it counts as online. RaiseAllPropertiesChanged then
        /// updates the previews, the continue text and the Missing/Existing flags.
        /// </summary>
        private async Task SetAdminPasswordAsync(string password)
        {
            await CurrentControllerInfo.GetParameter<string>(x => x.AdminPassword).SetAsync(password);

            if (IsCurrentControllerOnline)
                await _knownControllersDataStore.SaveOrUpdateAsync(CurrentControllerInfo);

            await this.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Confirms only when opened without parameters, like ResetAdminPasswordAsync. It then sets
        /// ShowConfigPassword so the generated password is shown in clear right away.
        /// </summary>
        private async Task GenerateNewConfigPasswordAsync()
        {
            try
            {
                if (_parameters == null)
                {
                    if (!await GetGenerateNewPasswordConfirmationAsync())
                        return;
                }

                await SetAdminPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());

                ShowConfigPassword = true;
                await this.RaisePropertyChanged(nameof(IsAdminPasswordMissing));
                await this.RaisePropertyChanged(nameof(IsAdminPasswordExisting));
            }
            catch (Exception e)
            {
                Track.TrackWarning(e);
            }
        }

          /// <summary>
          /// Unlike the admin variant, this always asks for confirmation before replacing the user
          /// password.
          /// </summary>
          private async Task GenerateNewUserPasswordAsync()
          {
              try
              {
                  if (!await GetGenerateNewPasswordConfirmationAsync())
                      return;
            
                  await SetUserPasswordAsync(Utils.Utils.GetHumanReadableRandomPassword());

                  ShowUserPassword = true;
                  await this.RaisePropertyChanged(nameof(IsUserPasswordExisting));
              }
              catch (Exception e) 
              {
                  Track.TrackWarning(e);
              }
          }

          private Task<bool> GetGenerateNewPasswordConfirmationAsync()
          {
              return UserDialogs.ConfirmAsync(AppResources.GenerateNewPasswordMessage, AppResources.GeneratePassword, AppResources.Ok, AppResources.Cancel);
          }

          /// <summary>
          /// Always confirms, whether or not the view was opened through Show.
          /// </summary>
          private async Task ResetUserPasswordAsync()
          {
              try
              {
                  var result = await UserDialogs.ConfirmAsync(AppResources.ResetUserPasswordMessage, AppResources.ResetPassword, AppResources.Ok, AppResources.Cancel);

                  if (!result)
                      return;

                  await SetUserPasswordAsync(string.Empty);
              }
              catch (Exception e)
              {
                  Track.TrackWarning(e);
              }
          }

          public async Task ChangeUserPasswordAsync()
        {
            var config = GetUserPasswordPromptConfig(_showUserPassword);

            if (await ChangePasswordAsync(config))
            {
                try
                {
                    await SetUserPasswordAsync(config.Text);
                }
                catch (Exception e)
                {
                    Track.TrackWarning(e);
                }
            }
        }

        /// <summary>
        /// Follows the same order as SetAdminPasswordAsync: write the controller parameter, store
        /// the controller if online, then refresh every binding.
        /// </summary>
        private async Task SetUserPasswordAsync(string password)
        {
            await CurrentControllerInfo.GetParameter<string>(x => x.UserPassword).SetAsync(password);

            if (IsCurrentControllerOnline)
                await _knownControllersDataStore.SaveOrUpdateAsync(CurrentControllerInfo);

            await this.RaiseAllPropertiesChanged();
        }

        private PromptConfig GetAdminPasswordPromptConfig(bool showPassword)
        {
            var config = CreatePasswordPromptConfig(showPassword);
            config.Text = CurrentControllerInfo?.AdminPassword;
            config.Title = AppResources.DeviceAdminPassword;
            config.Placeholder = AppResources.DeviceAdminPasswordPlaceHolder;

            return config;
        }

        private PromptConfig GetUserPasswordPromptConfig(bool showPassword)
        {
            var config = CreatePasswordPromptConfig(showPassword);
            config.Text = CurrentControllerInfo?.UserPassword;
            config.Title = AppResources.DeviceUserPassword;
            config.Placeholder = AppResources.DeviceUserPasswordPlaceHolder;

            return config;
        }

        /// <summary>
        /// showPassword selects plain text input or masked password input for the prompt.
        /// </summary>
        private static PromptConfig CreatePasswordPromptConfig(bool showPassword)
        {
            return new PromptConfig
            {
                CancelText = AppResources.Cancel,
                InputType = showPassword ? InputType.Default : InputType.Password,
                OkText = AppResources.Ok
            };
        }

        /// <summary>
        /// Loops until the user cancels, returning false, or enters acceptable text, returning true
        /// with the text left in config.Text. Text that GetOnlyAsciiSupportedString would alter is
        /// rejected with a message and shown again for correction. Text longer than 16 bytes after
        /// StringToBytes is rejected with a message and cleared. The same config is reused each
        /// round, so an error message stays on the next prompt.
        /// </summary>
        private async Task<bool> ChangePasswordAsync(PromptConfig config)
        {
            while (true)
            {
                var result = await UserDialogs.PromptAsync(config);

                if (!result.Ok)
                    return false;

                var onlyAsciiPass = result.Text.GetOnlyAsciiSupportedString();

                if (result.Text != onlyAsciiPass)
                {
                    // Clearing OnAction before reusing config lets PromptAsync attach its own
                    // callback again.
                    config.OnAction = null;
                    config.Message = AppResources.PasswordNotAllowedCharacter;
                    config.Text = result.Text;

                    continue;
                }

                config.Text = onlyAsciiPass;

                // The limit counts bytes, not characters. The accepted text is already stored in
                // config.Text before this check.
                if (config.Text.StringToBytes().Length <= 16)
                    break;

                config.OnAction = null;
                config.Message = AppResources.PasswordTooLong;
                config.Text = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Opens the view non-modal in setup mode: the admin hint is shown, Start hides the user
        /// password section, and shallGoBackHomeOnExit decides whether exit returns home or only
        /// closes.
        /// </summary>
        public static void Show(BaseViewModel hostViewModel, bool shallGoBackHomeOnExit = false)
        {
            var parameters = new Parameters(false)
            {
                IsInfoForSetAdminPwdVisible = true,
                ShallGoBackHomeOnExit = shallGoBackHomeOnExit
            };

            hostViewModel.ShowViewModel<ControllerPasswordViewModel>(parameters);
        }

        /// <summary>
        /// Private, so only Show in this class creates it; this is what lets _parameters signal
        /// setup mode.
        /// </summary>
        private class Parameters : BaseViewModelParameter
        {
            public Parameters(bool isModal)
                : base(isModal)
            {
            }

            public bool IsInfoForSetAdminPwdVisible { get; set; }

            public bool ShallGoBackHomeOnExit { get; set; }
        }
    }
}
