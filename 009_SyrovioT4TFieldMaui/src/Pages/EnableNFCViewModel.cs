/*
 * Drives a settings switch for the phone's NFC interface, on top of the adapter status from
 * ConnectionBaseViewModel. The switch starts on for Android, and on iOS only when the stored
 * interface is Mobile. Turning it off while the stored interface is Mobile is refused with an
 * alert, and the switch is forced back on.
 */
using Acr.UserDialogs;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using LocalizationResourceManager.Maui;
using Syrovio.TFTBackend.NfcService;
using NfcDataTypes = Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.T4TField.Maui.Pages
{
    public class EnableNFCViewModel : ConnectionBaseViewModel
    {
        protected IUserDialogs _userDialogs;
        private bool isSwitchSelected;

        public EnableNFCViewModel(IUserDialogs userDialogs, IPreferences settings, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
        {
            Title = new LocalizedString(()
                => AppResources.Settings ?? "");
                _userDialogs = userDialogs;

            // Other platforms, and iOS reader types other than these two, leave the field at
            // false.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                isSwitchSelected = true;
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var currentInterface = GetCurrentNFCInterfaceType();

                switch(currentInterface)
                {
                    case NfcDataTypes.NfcReaderType.Mobile:
                        isSwitchSelected = true;
                        break;
                    case NfcDataTypes.NfcReaderType.Bluetooth:
                        isSwitchSelected = false;
                        break;
                }
            }
        }

        public bool IsSwitchSelected
        {
            get { return isSwitchSelected; }
            set
            {
                // Example: with Mobile stored and a value of false, CheckIfNFCSelected returns
                // false, so the alert shows and true is stored instead.
                bool available = value;

                if (!available && !CheckIfNFCSelected())
                {
                    _userDialogs.Alert(AppResources.F_SwitchEnableNFCError, AppResources.F_DialogProgrammingErrorTitle);
                    available = true;
                }

                SetProperty(ref isSwitchSelected, available);
                // Raised even when SetProperty saw no change, so a bound switch re-reads the value
                // after a refused change.
                base.OnPropertyChanged(nameof(IsSwitchSelected));
            }
        }

        /// <summary>
        /// Returns false only when the stored interface is Mobile; any other value gives true.
        /// </summary>
        public bool CheckIfNFCSelected()
        {
            var selectedInterface = GetCurrentNFCInterfaceType();

            if (selectedInterface == NfcDataTypes.NfcReaderType.Mobile)
            {
                return false;
            }

            return true;
        }
    }
}
