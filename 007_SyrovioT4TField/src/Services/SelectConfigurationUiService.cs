/*
 * Gets the configuration for a stored device. The persistence service is awaited to select a
 * device for the given selector, and that device's stored configuration is then passed to the
 * configuration service. When no device comes back, the result is null. The messenger field and
 * the event handler handle a pending wait for a selected configuration id.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.T4TField.Contracts;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.ViewModels;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using System.Threading.Tasks;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.BasicUnits;

namespace Syrovio.T4TField.Services
{
    public class SelectConfigurationUiService : ISelectConfigurationUiService
    {
        private IMvxMessenger _messenger;
        private IConfigurationService _configurationService;
        private IPersistenceService _persistenceService;

        private MvxSubscriptionToken _token;
        private TaskCompletionSource<int> _taskCompletionSource;

        public SelectConfigurationUiService(IMvxMessenger messenger, IConfigurationService configurationService, IPersistenceService persistenceService)
        {
            _messenger = messenger;
            _configurationService = configurationService;
            _persistenceService = persistenceService;
        }

        public async Task<IConfiguration> SelectConfiguration(BaseViewModel vm, EcgSelector selector)
        {
            var deviceInfo = await _persistenceService.SelectDevice(selector);

            // No device means no configuration lookup at all.
            if (deviceInfo is null)
                return null;

            var ecg = _persistenceService.GetDeviceConfiguration(deviceInfo);
            // The configuration service's result is returned unchanged.
            return _configurationService.SelectConfiguration(ecg);
        }

        private void OnSelectedConfigurationEvent(SelectedConfigurationEvent ev)
        {
            // Completes the pending wait, if there is one, with the chosen id; TrySetResult
            // ignores any result after the first.
            _taskCompletionSource?.TrySetResult(ev.SelectedConfigurationId);
        }
    }
}
