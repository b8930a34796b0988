/*
 * Records the user's choice about online services under the settings key "IsOnlineServicesActive"
 * and closes the view. Activating stores true and asks the REST service to import new
 * configurations. Disabling stores false.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend.RestService.Contracts;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using static Syrovio.T4TField.Utils.DeviceOrientationService;

namespace Syrovio.T4TField.ViewModels
{
    public class OnlineServicesViewModel : ConnectionBaseViewModel
    {
        private IRestService _restService;
        private readonly ISettings _settings;
        public const string IsOnlineServicesViewModelPopupShown = "IsOnlineServicesViewModelPopupShownShown";
        public ICommand ActiveCommand { get; set; }
        public ICommand DisableCommand { get; set; }
        public OnlineServicesViewModel(ISettings settings, IRestService restService)
        {
            _settings = settings;
            _restService = restService;

            Title = AppResources.F_OnlineServices;

            ActiveCommand = new MvxCommand(OnActiveCommand);
            DisableCommand = new MvxCommand(OnDisableCommand);
        }
        private void OnActiveCommand()
        {
            // The flag is written before the import is requested. Close then runs without using
            // any result of ImportNewConfigurations.
            _settings.AddOrUpdateValue("IsOnlineServicesActive", true);
            _restService.ImportNewConfigurations();
            Close();

        }
        private void OnDisableCommand()
        {
            _settings.AddOrUpdateValue("IsOnlineServicesActive", false);
            Close();
        }

        public override void Start()
        {
            base.Start();
            var isOnlineServicesViewModelPopupShown = _settings.GetValueOrDefault("IsLiabilityPopupShown", false);
            if (!isOnlineServicesViewModelPopupShown)
            {
                
            }
        }

    }
}
