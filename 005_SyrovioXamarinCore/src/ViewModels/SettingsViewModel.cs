/*
 * Drives the settings screen for the active controller: it shows the current language, opens
 * sub-pages through commands, and decides which controller sections are visible. Visibility
 * depends on the app kind (admin or not), the controller's online, offline or demo state, and a
 * user-password lock flag read from the controller. The constructor reads the language and
 * subscribes to presentation-mode events. Start, and each switch to Online, call
 * LoadFromControllerAsync, which refreshes the lock flag and the presentation-mode binding.
 * Toggling IsPresentationModeActive asks for confirmation, calls the controller, then re-raises
 * the binding whatever the outcome, so the switch snaps back on cancel or failure.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.Testing;
using Xamarin.Forms;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Events;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class SettingsViewModel : ConnectionBaseViewModel
    {
        #region Constructor

        public SettingsViewModel(IUserDialogs userDialogs, IUserService userService)
        {
            Title = AppResources.Settings;
            _userDialogs = userDialogs;
            _userService = userService;

            // Outside the admin app the password lock starts as true, so the controller-password
            // entry stays hidden until LoadFromControllerAsync reads the real flag from the
            // controller.
            if (!Syrovio.IsAdminApp)
            {
                _isUserPasswordIsLocked = true;
            }

            SetCurrentLanguage();
            // The event only re-raises IsPresentationModeActive; the message content is ignored
            // and the value is re-read from IsPresentationMode.
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>((_) => OnPresentationModeChanged());
        }

        #endregion

        #region Fields

        private readonly IUserDialogs _userDialogs;
        private readonly IUserService _userService;

        private string _flag;
        private string _languageName;
        private bool _isUserPasswordIsLocked;

        #endregion

        #region Properties

        public string LanguageName
        {
            get => _languageName;
            set
            {
                _languageName = value;
                RaisePropertyChanged(() => LanguageName);
            }
        }

        public string Flag
        {
            get => _flag;
            set
            {
                _flag = value;
                RaisePropertyChanged(() => Flag);
            }
        }

        public bool IsConnected => IsCurrentControllerOnline;

        public bool IsDimController => ActiveController.Type != ControllerType.Switch;

        /// <summary>
        /// Visible when online, or in demo mode if the password entry or the errors-filter entry
        /// would show; an offline device that is not in demo mode hides the whole section.
        /// </summary>
        public bool IsControllerSettingsVisible => IsCurrentControllerOnline || (IsCurrentDeviceInDemoMode && (IsOpenControllerPasswordVisible || IsErrorsFilterVisible));
        /// <summary>
        /// Admin app: shown whenever the controller is not offline. Other apps: shown only when
        /// online and the controller's user password is not locked.
        /// </summary>
        public bool IsOpenControllerPasswordVisible => IsRunningAdminAppWithOperatingController || (Syrovio.IsAdminApp == false && IsCurrentControllerOnline && !_isUserPasswordIsLocked);
        public bool IsErrorsFilterVisible => IsRunningAdminAppWithOperatingController;
        public bool IsSwitchPresentationModeVisible => IsRunningAdminAppWithOperatingController;
        public bool IsControllerInfoVisible => !IsCurrentControllerOffline;
        /// <summary>
        /// Tests !IsCurrentControllerOffline rather than IsCurrentControllerOnline, so any state
        /// for which the offline flag is false qualifies.
        /// </summary>
        public bool IsRunningAdminAppWithOperatingController => Syrovio.IsAdminApp && !IsCurrentControllerOffline;

        public bool IsPresentationModeActive
        {
            get => IsPresentationMode;
            set
            {
                // Assigning the current value does nothing, so a binding echo after
                // RaisePropertyChanged does not open a second confirmation.
                if (value == IsPresentationMode)
                    return;

                // Not awaited: the setter returns before the user answers, and the getter keeps
                // reporting the old IsPresentationMode until the controller reports the change.
                ChangePresentationMode(value);
            }
        }

        /// <summary>
        /// async void, so every exception is caught here; a failure is only tracked as a warning
        /// and leaves the toggle at its old state.
        /// </summary>
        private async void ChangePresentationMode(bool shouldEnable)
        {
            try
            {
                string message = shouldEnable ? AppResources.ActivatePresentationModeMessage : AppResources.StopPresentationModeMessage;

                // Declining returns early; the finally block still hides the loading dialog and
                // re-raises the property, so the toggle reverts in the view.
                if ((await _userDialogs.ConfirmAsync(message, string.Empty, AppResources.Yes, AppResources.No)) == false)
                    return;

                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (shouldEnable)
                {
                    await ActiveController.ActivatePresentationModeAsync();
                }
                else
                {
                    await ActiveController.StopPresentationModeAsync();
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(ChangePresentationMode));
            }
            finally
            {
                _userDialogs.HideLoading();
                // Raised in every outcome so the bound switch re-reads IsPresentationMode, the
                // controller's state, rather than keeping the value the user tapped.
                RaisePropertyChanged(() => IsPresentationModeActive);
            }
        }

        public bool IsUserEugen => (_userService.GetUser().Name == "Jordan Miller");

        #endregion

        #region Commands

        /// <summary>
        /// Each command getter builds a new Command instance on every read.
        /// </summary>
        public ICommand OpenLanguageViewCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShowViewModel<LanguageViewModel>();
                });
            }
        }

        public ICommand GoInTestCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShowViewModel<MainTestViewModel>();
                });
            }
        }

        public ICommand OpenUserInfoViewCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShowViewModel<UserDetailsViewModel>();
                });
            }
        }

        public ICommand OpenErrorFiltersListCommand
        {
            get
            {
                // The can-execute check is IsControllerSettingsVisible; because a fresh Command is
                // built per read, it is evaluated again whenever the binding fetches this
                // property.
                return new Command(() =>
                {
                    ShowViewModel<ErrorsFilterListViewModel>();
                }, () => IsControllerSettingsVisible);
            }
        }

        public ICommand OpenControllerPasswordViewCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShowViewModel<ControllerPasswordViewModel>();
                });
            }
        }

        public ICommand OpenControllerInfoViewCommand
        {
            get
            {
                return new Command(OpenControllerInfoAsync);
            }
        }

        #endregion

        #region Command methods

        /// <summary>
        /// A failed read of the controller info is logged and shown as an error for 2000 ms, but
        /// the info page still opens with whatever CurrentControllerInfo holds; confirming there
        /// saves through OnCloseControllerInfoAsync.
        /// </summary>
        private async void OpenControllerInfoAsync()
        {
            try
            {
                IsBusy = true;

                try
                {
                    await ActiveController.ReadControllerInfoAsync();
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception($"OpenControllerInfoAsync {AppResources.AddNameMessage}", ex);
                    await UserDialogs.ShowErrorDialogAsync(AppResources.AddNameMessage, 2000);
                }

                ShowViewModel<ControllerInfoViewModel>(new ControllerInfoViewModel.Parameter(false)
                {
                    ControllerInfo = CurrentControllerInfo,
                    IsReadOnly = false,
                    OnOk = async () => await OnCloseControllerInfoAsync(),
                });
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(OpenControllerInfoAsync));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs when the info page is confirmed: saves name and description under a loading scope,
        /// then reports success or failure for 2000 ms; errors do not propagate to the page.
        /// </summary>
        private async Task OnCloseControllerInfoAsync()
        {
            try
            {
                IsBusy = true;

                using (_userDialogs.Loading(AppResources.IsSavingToDevice))
                {
                    await ActiveController.SaveAndUpdateControllerNameAndDescriptionAsync();
                }

                await _userDialogs.ShowSuccessDialogAsync(AppResources.IsSavedToDevice, 2000);
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"OnCloseControllerInfoAsync {AppResources.ErrorSavingControllerInfo}", e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorSavingControllerInfo, 2000);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Setting IsBusy also shows or hides the loading dialog, so methods here use IsBusy as
        /// their loading indicator.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;

                if (IsBusy)
                {
                    _userDialogs.ShowLoading();
                }
                else
                {
                    _userDialogs.HideLoading();
                }
            }
        }

        /// <summary>
        /// In non-admin apps reads the UserPasswordLocked parameter into the lock field and
        /// re-raises IsOpenControllerPasswordVisible; failures are tracked as warnings, and the
        /// loading dialog is hidden in every case.
        /// </summary>
        private async Task LoadFromControllerAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (Syrovio.IsAdminApp == false)
                {
                    _isUserPasswordIsLocked = await CurrentControllerInfo.GetParameter(x => x.UserPasswordLocked).GetAsync(false);
                    RaisePropertyChanged(nameof(IsOpenControllerPasswordVisible));
                }

                RaisePropertyChanged(nameof(IsPresentationModeActive));
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(LoadFromControllerAsync));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        #endregion

        #region Report Methods

        /// <summary>
        /// Online reloads controller values before raising every property; Offline only raises
        /// them; any other state refreshes just IsControllerSettingsVisible below.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    RaiseAllPropertiesChanged();
                    break;

                case ControllerState.Online:
                    await LoadFromControllerAsync();
                    RaiseAllPropertiesChanged();
                    break;
            }

            RaisePropertyChanged(() => IsControllerSettingsVisible);
        }
        
        private void OnPresentationModeChanged()
        {
            RaisePropertyChanged(() => IsPresentationModeActive);
        }

        #endregion

        #region View lifecycle management

        /// <summary>
        /// Loads from the controller only when it is not offline, so an offline start keeps the
        /// default password lock.
        /// </summary>
        public override async void Start()
        {
            base.Start();

            if (IsCurrentControllerOffline == false)
            {
                await LoadFromControllerAsync();
            }
        }

        /// <summary>
        /// Re-reads the language on resume, so a language chosen on another page shows when
        /// returning here.
        /// </summary>
        public override void Resumed()
        {
            base.Resumed();
            SetCurrentLanguage();
        }

        private void SetCurrentLanguage()
        {
            // Shows the language name upper-cased; the flag image path is the localized file name
            // for flag.png.
            LanguageName = LocalizationService.CurrentLanguage.Name.ToUpper();
            Flag = LocalizationService.GetLocalizedFileName("flag.png", false);
        }

        #endregion
    }
}
