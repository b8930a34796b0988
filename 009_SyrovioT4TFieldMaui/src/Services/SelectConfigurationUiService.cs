/*
 * Resolves a configuration in two steps. The persistence service picks a device for the given
 * selector, then the configuration service chooses a configuration from that device's stored
 * configuration.
 */
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Messaging.Messages;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.PersistenceService.Contracts;

namespace Syrovio.T4TField.Maui.Services
{
    public class SelectConfigurationUiService : ISelectConfigurationUiService
    {
        private IConfigurationService _configurationService;
        private IPersistenceService _persistenceService;
        private TaskCompletionSource<int>? _taskCompletionSource;

        public SelectConfigurationUiService(IConfigurationService configurationService, IPersistenceService persistenceService)
        {
            _configurationService = configurationService;
            _persistenceService = persistenceService;
        }

        /// <summary>
        /// Returns null when no device comes back from SelectDevice. Otherwise it passes on
        /// whatever SelectConfiguration returns for that device's configuration.
        /// </summary>
        public async Task<IConfiguration?> SelectConfiguration(BaseViewModel vm, Syrovio.TFTBackend.BaseTypes.EcgSelector selector, bool areOnlineServicesOn)
        {
            // select the device
            var selectedDevice = await _persistenceService.SelectDevice(selector);

            if (selectedDevice != null)
            {
                // The device configuration is read only after a device was found, because it
                // depends on the selected device.
                var deviceConfig = _persistenceService.GetDeviceConfiguration(selectedDevice);

                // select the configuration 
                return _configurationService.SelectConfiguration(deviceConfig);

            }
            else
            {
                return null;
            }
        }

        private void OnSelectedConfigurationEvent(SelectedConfigurationEvent ev)
        {
            _taskCompletionSource?.TrySetResult(ev.SelectedConfigurationId);
        }
    }
}
