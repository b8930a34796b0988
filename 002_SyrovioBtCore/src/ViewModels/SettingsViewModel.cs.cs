/*
 * Drives the settings screen. It exposes visibility flags that depend on whether this is the admin
 * app and on the active controller's connection state. It opens sub-views for language, user
 * details, error filters, controller password and controller info, and it toggles the controller's
 * presentation mode after a confirmation. When the view starts with the controller not offline, or
 * the controller goes online or into demo mode, LoadFromControllerAsync reads the user-password
 * lock (non-admin only) and refreshes the dependent flags. Connection changes and
 * presentation-mode events re-raise notifications so the view re-reads the computed getters, and
 * the language name and flag are reloaded on every appearance.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Events;
using Xamarin.Forms;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(Contracts.AppType.Control)]
    public class SettingsViewModel : ConnectionBaseViewModel
    {
        private string _flag;
        private string _languageName;
        /// <summary>
        /// Starts true outside the admin app, which hides the controller password entry until a
        /// read from the controller says otherwise. The admin app's visibility check never reads
        /// it.
        /// </summary>
        private bool _isUserPasswordIsLocked;

        public SettingsViewModel()
        {
            Title = AppResources.Settings;

            if (!Syrovio.IsAdminApp)
                _isUserPasswordIsLocked = true;

            SetCurrentLanguage();

            // Presentation mode can change outside this view; the handler only refreshes the bound
            // switch.
            EventAggregator.Subscribe<PresentationModeChangedEvent, Messages.CurrentController.PresentationModeChangedMessage>(msg => OnPresentationModeChanged());
        }

        public string LanguageName
        {
            get { return _languageName; }
            set
            {
                _languageName = value;
                RaisePropertyChanged("LanguageName");
            }
        }

        public string Flag
        {
            get { return _flag; }
            set
            {
                _flag = value;
                RaisePropertyChanged("Flag");
            }
        }

        public Boolean IsConnected
        {
            get { return IsCurrentControllerOnline; }
        }

        public Boolean IsDimController
        {
            // Any controller type other than LuxEyeSwitch counts as a dim controller.
            get { return ActiveController.Type != Core.ControllerCommunication.ControllerTypes.LuxEyeSwitch; }
        }

        public Boolean IsControllerSettingsVisible
        {
            // In demo mode the section stays visible only if at least one of its entries is
            // visible.
            get { return IsCurrentControllerOnline || (IsCurrentDeviceInDemoMode && (IsOpenControllerPasswordVisible || IsErrorsFilterVisible)); }
        }

        public Boolean IsOpenControllerPasswordVisible
        {
            // The admin app shows the entry whenever the controller is not offline. The user app
            // needs the controller online and the password not locked.
            get { return IsRunningAdminAppWithOperatingController || (!Syrovio.IsAdminApp && IsCurrentControllerOnline && !_isUserPasswordIsLocked); }
        }

        public Boolean IsErrorsFilterVisible
        {
            get { return IsRunningAdminAppWithOperatingController; }
        }

        public Boolean IsSwitchPresentationModeVisible
        {
            get { return IsRunningAdminAppWithOperatingController; }
        }

        public Boolean IsControllerInfoVisible
        {
            get { return !IsCurrentControllerOffline; }
        }

        public Boolean IsRunningAdminAppWithOperatingController
        {
            get { return Syrovio.IsAdminApp && !IsCurrentControllerOffline; }
        }
        public Boolean IsPresentationModeActive
        {
            get { return IsPresentationMode; }
            set
            {
                // The setter never stores the value; it only requests a change, and the getter
                // keeps reporting IsPresentationMode until that changes. Equal values are ignored,
                // so no dialog opens.
                if (value == IsPresentationMode)
                    return;
                ChangePresentationMode(value);
            }
        }
        /// <summary>
        /// Being async void, this method logs every failure as a warning instead of throwing. Its
        /// finally block hides the loader and re-raises IsPresentationModeActive, which returns a
        /// bound switch to the real state when the user declines or the call fails.
        /// </summary>
        private async void ChangePresentationMode(bool shouldEnable)
        {
            try
            {
                string message = shouldEnable ? AppResources.ActivatePresentationModeMessage : AppResources.StopPresentationModeMessage;
                if (await UserDialogs.ConfirmAsync(message, string.Empty, AppResources.Yes, AppResources.No))
                {
                    UserDialogs.ShowLoading(AppResources.PleaseWait);
                    if (shouldEnable)
                        await ActiveController.ActivatePresentationModeAsync();
                    else
                        await ActiveController.StopPresentationModeAsync();
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(ChangePresentationMode));
            }
            finally
            {
                UserDialogs.HideLoading();
                await RaisePropertyChanged(() => IsPresentationModeActive);
            }
        }
        #region   Commands
        public ICommand OpenLanguageViewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ShowViewModel<LanguageViewModel>();
                });
            }
        }

        public ICommand OpenUserInfoViewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ShowViewModel<UserDetailsViewModel>();
                });
            }
        }

        public ICommand OpenErrorFiltersListCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ShowViewModel<ErrorsFilterListViewModel>();
                }, canExecute: () => IsControllerSettingsVisible);
            }
        }

        public ICommand OpenControllerPasswordViewCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ShowViewModel<ControllerPasswordViewModel>();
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

        /// <summary>
        /// If reading the controller info fails, an error is shown but the info view still opens
        /// with the current CurrentControllerInfo. IsBusy stays true while the info view is awaited
        /// and is cleared in finally.
        /// </summary>
        private async void OpenControllerInfoAsync()
        {
            try
            {
                this.IsBusy = true;
                try
                {
                    await ActiveController.ReadControllerInfoAsync();
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception($"OpenControllerInfoAsync {AppResources.AddNameMessage}", ex);
                    await UserDialogs.ShowErrorDialogAsync(AppResources.AddNameMessage);
                }

                await ShowViewModel<ControllerInfoViewModel>(new ControllerInfoViewModel.Parameter(false)
                {
                    ControllerInfo = CurrentControllerInfo,
                    IsReadOnly = false,
                    OnOk = async () =>
                    {
                        await OnCloseControllerInfoAsync();
                    }
                });
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(OpenControllerInfoAsync));
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Saves under a loading scope and then shows success. Any error shows an error dialog
        /// instead, and IsBusy is reset either way.
        /// </summary>
        private async Task OnCloseControllerInfoAsync()
        {
            try
            {
                IsBusy = true;
                using (UserDialogs.Loading(AppResources.IsSavingToDevice))
                {
                    await ActiveController.SaveAndUpdateControllerNameAndDescriptionAsync();
                }
                await UserDialogs.ShowSuccessDialogAsync(AppResources.IsSavedToDevice);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception($"OnCloseControllerInfoAsync {AppResources.ErrorSavingControllerInfo}", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorSavingControllerInfo);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
        #region   BaseViewModel implementation

        /// <summary>
        /// Each assignment also shows or hides the shared loading dialog, so setting IsBusy is
        /// enough to drive the loader.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                base.IsBusy = value;
                if (IsBusy)
                    UserDialogs.ShowLoading();
                else
                    UserDialogs.HideLoading();
            }
        }



        private async Task LoadFromControllerAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                if (!Syrovio.IsAdminApp)
                {
                    // forceUpdate: true asks for a fresh value, and Item2 of the result is taken
                    // as the lock flag.
                    var userPasswordLocked = await CurrentControllerInfo.GetParameter(x => x.UserPasswordLocked).GetAsync(forceUpdate: true);
                    _isUserPasswordIsLocked = userPasswordLocked.Item2;
                    await RaisePropertyChanged(() => IsOpenControllerPasswordVisible); 
                }
                // Refreshed for both app types, since demo or online state can change what
                // IsPresentationMode reports.
                await RaisePropertyChanged(() => IsPresentationModeActive);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SettingsViewModel), nameof(LoadFromControllerAsync));
            }
            finally
            {
                UserDialogs.HideLoading();

            }
        }
        /// <summary>
        /// The base handler runs first so CurrentDeviceState reflects the new state. Offline only
        /// refreshes all bindings, while Online and Demo reload controller values before
        /// refreshing. Any other state only refreshes IsControllerSettingsVisible.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            switch (CurrentDeviceState)
            {
                case Contracts.ControllerState.Offline:
                    await this.RaiseAllPropertiesChanged();
                    break;
                case Contracts.ControllerState.Online:
                case Contracts.ControllerState.Demo:
                    await LoadFromControllerAsync();
                    await this.RaiseAllPropertiesChanged();
                    break;
            }
            await RaisePropertyChanged(() => IsControllerSettingsVisible);
        }

        private void OnPresentationModeChanged()
        {
            this.RaisePropertyChanged("IsPresentationModeActive");
        }

        private void SetCurrentLanguage()
        {
            // Shows the language name in upper case and picks the flag image file localized for
            // the current language.
            LanguageName = LocalizationService.CurrentLanguage.Name.ToUpper();
            Flag = LocalizationService.GetLocalizedFileName("flag.png");
        }

        public override async void Start()
        {
            base.Start();

            // When offline, loading is left to a later switch to Online or Demo, which
            // OnActiveControllerConnectionStateChangedAsync handles.
            if (!IsCurrentControllerOffline)
            {
                await LoadFromControllerAsync();
            }
        }
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Running this on each appearance makes a language chosen in LanguageViewModel show up
            // on return.
            SetCurrentLanguage();
        }
        #endregion
    }
}
