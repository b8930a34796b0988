/*
 * Base class that binds a feature object to the currently loaded configuration. The constructor
 * subscribes to two messenger events. On a configuration change it fetches the property dictionary
 * and binds each private field of the runtime type that is marked with EcgMappingAttribute to the
 * property of the mapped name. It also collects permission indexes and binds the enabled property,
 * then calls the virtual OnConfigurationChange with the operating modes. The properties-read event
 * simply calls the virtual OnConfigurationPropertiesRead, and subclasses find their mapped fields
 * null until the first configuration change.
 */
using MvvmCross.Plugins.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Syrovio.TFTBackend.DataModel.Feature.Helper
{
    public class FeatureImpl
    {
        protected readonly IMvxMessenger _messenger;

        /// <summary>
        /// MvvmCross messenger subscriptions are weak by default, so these tokens are kept in
        /// fields to keep both handlers subscribed while this object lives.
        /// </summary>
        private readonly MvxSubscriptionToken _tokenConfigurationChanged;
        private readonly MvxSubscriptionToken _tokenConfigurationPropertiesRead;

        protected IConfigurationService _theConfigurationService;

        /// <summary>
        /// Null when the configuration has no property named by EnabledPropertyMappingName; Enabled
        /// then reports true.
        /// </summary>
        private IEcgPropertyValue _enabledProperty;
        public string Name { get; }

        /// <summary>
        /// Indicates what kind of control could appear.
        /// </summary>
        public FeatureType FeatureType { get; set; }

        public IFeatureInfo Info { get; set; }

        /// <summary>
        /// Subclasses override this to name the configuration property that drives Enabled.
        /// </summary>
        protected virtual string EnabledPropertyMappingName { get { return string.Empty; } }

        public bool Enabled
        {
            get
            {
                if (_enabledProperty != null)
                    return _enabledProperty.BoolValue;
                return true;
            }
        }

        /// <summary>
        /// Contains the indexes of permissions belonging to all specific ecg features this class contains.
        /// </summary>
        public HashSet<int> PermissionIndexes { get; private set; }

        public FeatureImpl(IMvxMessenger messenger,
                           IConfigurationService configurationService)
        {
            _messenger = messenger;
            _theConfigurationService = configurationService;

            // Taken from the runtime type, so a DaliPropertyData instance gets the name
            // "DaliPropertyData".
            Name = this.GetType().Name;

            _tokenConfigurationChanged = _messenger.Subscribe<ConfigurationChangedEvent>(OnConfigurationChangedEvent);

            _tokenConfigurationPropertiesRead = _messenger.Subscribe<OnConfigurationPropertiesReadEvent>(OnConfigurationPropertiesReadEvent);

            PermissionIndexes = new HashSet<int>();

            Logger.TaggedTrace("Feature", "Feature " + Name + " constructor");
        }

        private IEnumerable<FieldInfo> GetEcgMappingFields()
        {
            return GetType().GetRuntimeFields().
                Where(prop => prop.IsPrivate &&
                       prop.GetCustomAttributes(
                           typeof(EcgMappingAttribute), true).Count() != 0);
        }

        /// <summary>
        /// Info.IsAvailable is set to true before the loop, and MapField clears it on any missing
        /// name, so one absent property marks the whole feature unavailable while the other fields
        /// are still bound.
        /// </summary>
        private void MapEcgFeatureFields(IEnumerable<FieldInfo> featureFields,
                    Dictionary<string, EcgProperty> propertyDictionary)
        {
            if (Info != null)
                Info.IsAvailable = true;
            foreach (FieldInfo field in featureFields)
            {
                EcgMappingAttribute MappingAttribute = field.GetCustomAttribute<EcgMappingAttribute>();

                var property = MapField(propertyDictionary, MappingAttribute);

                field.SetValue(this, property);
            }
        }

        private string GetMemoryBankName(string propertyMappingName)
        {
            return propertyMappingName.Substring(0, propertyMappingName.IndexOf(':'));
        }

        /// <summary>
        /// A found property is returned, and its permission index is added when the attribute marks
        /// it permission relevant and it is writable; the HashSet ignores repeats. A missing name
        /// returns the shared NotFoundEcgProperty.Property, so mapped fields are not left null
        /// after mapping.
        /// </summary>
        private IEcgPropertyValue MapField(Dictionary<string, EcgProperty> propertyDictionary,
                                             EcgMappingAttribute fieldAttribute)
        {
            EcgProperty foundProperty;
            if (propertyDictionary.TryGetValue(fieldAttribute.Name, out foundProperty))
            {
                if (fieldAttribute.IsPermissionRelevant && !foundProperty.ReadOnly)
                {
                    PermissionIndexes.Add(foundProperty.PermissionIndex);
                }
                return foundProperty;
            }
            if (Info != null)
                Info.IsAvailable = false;
            return NotFoundEcgProperty.Property;
        }

        /// <summary>
        /// Called last in a configuration change, after the mapped fields and the enabled property
        /// are bound, so overrides can read them.
        /// </summary>
        public virtual void OnConfigurationChange(
            Dictionary<string, OperatingMode> operatingModesDictonary,
            Dictionary<string, EcgProperty> propertyDictonary)
        {
        }

        public virtual void OnConfigurationPropertiesRead() { }

        #region MessengerEvent

        private void OnConfigurationPropertiesReadEvent(OnConfigurationPropertiesReadEvent propertiesEvent)
        {
            OnConfigurationPropertiesRead();
        }

        private void OnConfigurationChangedEvent(ConfigurationChangedEvent configurationEvent)
        {
            Logger.TaggedTrace("Feature", "Feature " + Name + " ConfigurationChangedEvent");

            var propertyDictionary = _theConfigurationService.GetConfigurationPropertyDictionary();

            // GetEcgMappingFields reflects over GetType(), so private fields declared in the
            // subclass are the ones found.
            IEnumerable<FieldInfo> ecgMappingFields = GetEcgMappingFields();

            MapEcgFeatureFields(ecgMappingFields, propertyDictionary);

            MapEnabledProperty(propertyDictionary);

            OnConfigurationChange(_theConfigurationService.GetOperatingModesDictonary(), propertyDictionary);
        }

        /// <summary>
        /// Resets to null when the name is missing, so a property from an earlier configuration
        /// does not keep deciding Enabled.
        /// </summary>
        private void MapEnabledProperty(Dictionary<string, EcgProperty> propertyDictionary)
        {
            EcgProperty foundProperty;
            if (propertyDictionary.TryGetValue(EnabledPropertyMappingName, out foundProperty))
            {
                _enabledProperty = foundProperty;
            }
            else
            {
                _enabledProperty = null;
            }
        }
        #endregion
    }
}
