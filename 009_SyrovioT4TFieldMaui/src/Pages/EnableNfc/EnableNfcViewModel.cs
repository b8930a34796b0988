using Acr.UserDialogs;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Syrovio.T4TField.Maui.Pages.EnableNfc
{
    public class EnableNfcViewModel : ConnectionBaseViewModel
    {
        public EnableNfcViewModel(ILocalizationResourceManager resourceManager, IPreferences settings, IInfoUtils infoUtils, IUserDialogs userDialogs) : base(settings, infoUtils, resourceManager)
        {
            Title = new LocalizedString(() => AppResources.Settings ?? "");

            _userDialogs = userDialogs;

            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                // on android we always have NFC -> no need to check for hw availablilty
                isSwitchSelected = true;
            }
            else if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
            {
                // on ios need to check if NFC is available (not available on iPads)

                if (GetCurrentNFCInterfaceType() == Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType.Bluetooth)
                {
                    // no NFC available -> switch stays selected on startup
                    isSwitchSelected = true;
                }
                else
                {
                    // check in settings if NFC is active (default = false)
                    isSwitchSelected = settings.Get("IsEnableNFCActive", false);
                }
            }
        }

        protected IUserDialogs _userDialogs;

        private bool isSwitchSelected;

        public bool IsSwitchSelected
        {
            get => isSwitchSelected;

            set
            {
                if ((value == false) && (CheckIfNFCSelected() == false))
                {
                    // deactivate is not allowed here if no NFC available 
                    _userDialogs.Alert(AppResources.F_SwitchEnableNFCError, AppResources.F_DialogProgrammingErrorTitle);
                    SetProperty(ref isSwitchSelected, true);
                }
                else
                {
                    // normal case: store the selected value
                    isSwitchSelected = value;
                    uq.Set<bool>("IsEnableNFCActive", value);
                }
                OnPropertyChanged();
            }
        }

        public bool CheckIfNFCSelected()
        {
            // we cannot activate NFC if the interface does not exist.

            if (GetCurrentNFCInterfaceType() == Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType.Bluetooth)
            {
                // no NFC available - can not activate
                return false;
            }
            else
            {
                // NFC interface is there
                return true;
            }
        }
    }
}
