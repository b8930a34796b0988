using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.Messaging.Events;

namespace Syrovio.TFTBackend.ConfigurationService
{
    /// <summary>
    /// Keeps the current device description. Selecting one reads its XML, makes it current and publishes
    /// ConfigurationChangedEvent, on which every feature maps its fields to the new properties. The ...ForSerialNumber
    /// and ...Family selections read a description for a single check or a family variant and leave the current one
    /// as it is.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
        private readonly IMvxMessenger _messenger;
        private IConfiguration _currentConfiguration = new Configuration();

        public ConfigurationService(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public IConfiguration GetCurrentConfiguration() => _currentConfiguration;

        public Dictionary<string, EcgProperty> GetConfigurationPropertyDictionary() => _currentConfiguration.PropertyDictonary;

        public Dictionary<string, OperatingMode> GetOperatingModesDictonary() => _currentConfiguration.OperatingModesDictonary;

        public IEnumerable<EcgProperty> GetConfigurationProperties() => _currentConfiguration.PropertyDictonary.Values;

        public IEnumerable<EcgProperty> GetConfigurationPropertyForSerialNumber(IConfiguration configuration) => configuration.PropertyDictonary.Values;

        public Dictionary<string, EcgNFC3Constant> GetConfigurationNFC3ConstantDictionary()
        {
            return _currentConfiguration.PropertyDictonary.ToDictionary(entry => entry.Key, entry => new EcgNFC3Constant(entry.Key, entry.Value.Value));
        }

        public IConfiguration SelectConfiguration(EcgTuple ecgTuple)
        {
            _currentConfiguration = Load(ecgTuple);
            Logger.Trace("ConfigurationService selected " + _currentConfiguration.FileName);
            _messenger.Publish(new ConfigurationChangedEvent(this, _currentConfiguration));
            return _currentConfiguration;
        }

        public IConfiguration SelectConfigurationForSerialNumber(EcgTuple ecgTuple) => Load(ecgTuple);

        public IConfiguration SelectFamilyConfiguration(EcgTuple ecgTuple) => Load(ecgTuple);

        public void ResetConfiguration()
        {
            _currentConfiguration = new Configuration();
            _messenger.Publish(new ConfigurationResetEvent(this, true));
        }

        /// <summary>
        /// Reads a stored description; no description (a device not in the catalogue) gives an empty configuration.
        /// </summary>
        private static IConfiguration Load(EcgTuple ecgTuple)
        {
            if (ecgTuple == null)
                return new Configuration();
            var configuration = new DeviceDescriptionFileLoader().Deserialize(ecgTuple.Xml);
            configuration.FileName = ecgTuple.FileName;
            configuration.ThePicture = ecgTuple.ThePicture;
            return configuration;
        }
    }
}
