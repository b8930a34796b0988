/*
 * Provides the base for configuration-driven features. Subclasses declare private
 * IEcgPropertyValue fields tagged with EcgMappingAttribute, and this class binds them each time
 * the messenger delivers a ConfigurationChangedEvent. On that event it fetches the property
 * dictionary and resolves every tagged field, first by its name and then by its alternatives. It
 * then rebuilds the permission indexes, updates Info's availability and password class, and finds
 * the enabled property, and only after all of that calls the OnConfigurationChange hook.
 * OnConfigurationPropertiesReadEvent only calls a hook and binds nothing. FeatureInfo is a plain
 * settable status holder.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;

namespace Syrovio.TFTBackend.DataModel.Feature.Helper
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EcgMappingAttribute : Attribute
    {
        /// <summary>
        /// When altPropertyName1 is non-null it wins: AlternativeNames becomes a one-element array
        /// and alternativePropertyMapNames is ignored.
        /// </summary>
        public EcgMappingAttribute(string name, bool isPermissionRelevant = false, bool isRequired = false, bool useMinMax = true,
            bool readAndWriteOnlyForNFC = false, string altPropertyName1 = null, string[] alternativePropertyMapNames = null)
        {
            Name = name;
            AlternativeNames = altPropertyName1 != null ? new[] { altPropertyName1 } : alternativePropertyMapNames;
            IsPermissionRelevant = isPermissionRelevant;
            IsRequired = isRequired;
            UseMinMax = useMinMax;
            ReadAndWriteOnlyForNFC = readAndWriteOnlyForNFC;
        }

        /// <summary>
        /// A string given after the bool can only bind to this constructor, because the other one
        /// expects a bool third. Here IsRequired, UseMinMax and ReadAndWriteOnlyForNFC stay false,
        /// whereas the first constructor defaults UseMinMax to true.
        /// </summary>
        public EcgMappingAttribute(string name, bool isPermissionRelevant = false, params string[] alternativeNames)
        {
            Name = name;
            AlternativeNames = alternativeNames;
            IsPermissionRelevant = isPermissionRelevant;
        }

        public string Name { get; }
        public string[] AlternativeNames { get; }
        public bool IsPermissionRelevant { get; }
        public bool IsRequired { get; }
        public bool UseMinMax { get; }
        public bool ReadAndWriteOnlyForNFC { get; }
    }

    public class FeatureImpl
    {
        #region Members
        protected readonly IMvxMessenger _messenger;
        private readonly MvxSubscriptionToken _tokenConfigurationChanged;
        private readonly MvxSubscriptionToken _tokenConfigurationPropertiesRead;
        protected IConfigurationService _theConfigurationService;
        protected IEcgPropertyValue _enabledProperty;
        #endregion

        #region properties

        /// <summary>
        /// This is the runtime subclass name, for example "TouchDimFeature". MapField compares it
        /// with literal class names, so renaming a subclass changes how its misses affect
        /// availability.
        /// </summary>
        public string Name { get; }

        public FeatureType FeatureType { get; set; }

        public IFeatureInfo Info { get; set; }

        protected virtual string EnabledPropertyMappingName => String.Empty;

        protected virtual string AlternativeEnabledPropertyMappingName => String.Empty;

        /// <summary>
        /// Without an enabled property, IsEnabledAdvanced alone decides. Otherwise the flag must be
        /// true, and because &amp;&amp; short-circuits, IsEnabledAdvanced never runs when the flag
        /// is false.
        /// </summary>
        public bool Enabled => _enabledProperty == null ? IsEnabledAdvanced() : _enabledProperty.BoolValue && IsEnabledAdvanced();

        protected virtual bool IsEnabledAdvanced() => true;

        /// <summary>
        /// Cleared at the start of every binding pass and refilled by MapField, so it holds only
        /// indexes from the current configuration. The set folds fields that share an index.
        /// </summary>
        public HashSet<int> PermissionIndexes { get; private set; }
        #endregion

        public FeatureImpl(IMvxMessenger messenger, IConfigurationService configurationService)
        {
            _messenger = messenger;
            _theConfigurationService = configurationService;

            Name = GetType().Name;

            _tokenConfigurationChanged = _messenger.Subscribe<ConfigurationChangedEvent>(OnConfigurationChangedEvent);
            _tokenConfigurationPropertiesRead = _messenger.Subscribe<OnConfigurationPropertiesReadEvent>(OnConfigurationPropertiesReadEvent);

            PermissionIndexes = new HashSet<int>();

            Logger.TaggedTrace("Feature", "Feature " + Name + " constructor");
        }

        private IEnumerable<FieldInfo> GetEcgMappingFields()
        {
            // Only private fields that carry the attribute are kept. Tagged protected or public
            // fields are never bound.
            var propList = GetType().GetRuntimeFields().Where(prop => prop.IsPrivate
                                                                    && prop.GetCustomAttributes(typeof(EcgMappingAttribute), true).Count() != 0);
            return propList;
        }

        private void MapEcgFeatureFields(IEnumerable<FieldInfo> featureFields, Dictionary<string, EcgProperty> propertyDictionary)
        {
            // Availability is reset to true first, so within this pass only a miss handled in
            // MapField for particular feature names can clear it again.
            if(Info != null)
            {
                Info.IsAvailable = true;
            }
            PermissionIndexes.Clear();
            
            foreach (FieldInfo prop in featureFields)
            {
                EcgMappingAttribute attr = prop.GetCustomAttribute<EcgMappingAttribute>();
                var value = MapField(propertyDictionary, attr);
                prop.SetValue(this, value);
            }
        }

        /// <summary>
        /// Returns the text before the first colon, so "TF-0:Enable" gives "TF-0". For a name
        /// without a colon, IndexOf returns -1 and Substring throws.
        /// </summary>
        private string GetMemoryBankName(string propertyMappingName)
        {
            return propertyMappingName.Substring(0, propertyMappingName.IndexOf(':'));
        }

        /// <summary>
        /// Name is tried first, then AlternativeNames in array order, and the first key present
        /// wins. For example, "PwmConfig-0:TuningFactor" binds only when "TF-0:TuningFactor" is
        /// absent.
        /// </summary>
        private IEcgPropertyValue MapField(Dictionary<string, EcgProperty> propertyDictionary, EcgMappingAttribute fieldAttribute)
        {
            if (propertyDictionary.TryGetValue(fieldAttribute.Name, out EcgProperty property))
            {
                // A permission index is added only for a permission-relevant, writable property
                // whose key does not start with "NFC3". Info.PwdClass is overwritten by every
                // field found, so the last field bound in the pass decides it.
                if (fieldAttribute.IsPermissionRelevant && property.ReadOnly == false && !fieldAttribute.Name.StartsWith("NFC3"))
                {
                    PermissionIndexes.Add(property.PermissionIndex);
                }
                if (Info != null)
                {
                    Info.PwdClass = property.PwdClass;
                }
                return property;
            }
            else
            {
                if (fieldAttribute.AlternativeNames != null)
                {
                    foreach (string altName in fieldAttribute.AlternativeNames)
                    {
                        if (propertyDictionary.TryGetValue(altName, out property))
                        {
                            if (fieldAttribute.IsPermissionRelevant && property.ReadOnly == false && !altName.StartsWith("NFC3"))
                            {
                                PermissionIndexes.Add(property.PermissionIndex);
                            }
                            if (Info != null)
                            {
                                Info.PwdClass = property.PwdClass;
                            }
                            return property;
                        }
                    }
                }

                // Reached only when no key matches. For AstroDimFeature every miss rewrites
                // availability, so the last missing field decides it. The feature stays available
                // only if that field is "Astro-2:Control-AstroDimSubMode" and the configuration
                // lists NFC.
                if (Name == "AstroDimFeature")
                {
                    if (_theConfigurationService.GetCurrentConfiguration().InterfaceTypes.Contains("NFC") && fieldAttribute.Name == "Astro-2:Control-AstroDimSubMode")
                    {
                        Info.IsAvailable = true;
                    }
                    else
                    {
                        Info.IsAvailable = false;
                    }
                }

                // For LuminaireInfoFeature, a single missing field makes the whole feature
                // unavailable.
                if (Name == "LuminaireInfoFeature")
                {
                    Info.IsAvailable = false;
                }
                return NotFoundEcgProperty.Property;
            }
        }

        /// <summary>
        /// Called after all fields and the enabled property are bound. It receives the operating
        /// modes and the same dictionary used for binding.
        /// </summary>
        public virtual void OnConfigurationChange(Dictionary<string, OperatingMode> operatingModesDictonary, Dictionary<string, EcgProperty> propertyDictonary)
        {
        }

        public virtual void OnConfigurationPropertiesRead()
        {
        }

        private void OnConfigurationPropertiesReadEvent(OnConfigurationPropertiesReadEvent propertiesEvent)
        {
            OnConfigurationPropertiesRead();
        }

        private void OnConfigurationChangedEvent(ConfigurationChangedEvent configurationEvent)
        {
            Logger.TaggedTrace("Feature", "Feature " + Name + " ConfigurationChangedEvent");
            Dictionary<string, EcgProperty> propertyDictionary = _theConfigurationService.GetConfigurationPropertyDictionary();
            IEnumerable<FieldInfo> properties = GetEcgMappingFields();
            MapEcgFeatureFields(properties, propertyDictionary);
            MapEnabledProperty(propertyDictionary);

            OnConfigurationChange(_theConfigurationService.GetOperatingModesDictonary(), propertyDictionary);
        }

        /// <summary>
        /// Tries the primary key, then the alternative. If both fail, _enabledProperty is cleared
        /// so a property from an earlier configuration is not kept.
        /// </summary>
        private void MapEnabledProperty(Dictionary<string, EcgProperty> propertyDictionary)
        {
            if (propertyDictionary.TryGetValue(EnabledPropertyMappingName, out EcgProperty property))
            {
                _enabledProperty = property;
            }
            else
            {
                if (propertyDictionary.TryGetValue(AlternativeEnabledPropertyMappingName, out property))
                {
                    _enabledProperty = property;
                }
                else
                {
                    _enabledProperty = null;
                }
            }
        }
    }

    /// <summary>
    /// ToString reports enabled, available, lock and status, but not FeatureType or PwdClass.
    /// </summary>
    internal class FeatureInfo : IFeatureInfo
    {
        public bool IsEnabled { get; set; }

        public bool IsAvailable { get; set; }

        public ProtectionLock Lock { get; set; }

        public FeatureStatus Status { get; set; }

        public FeatureType FeatureType { get; set; }

        public EcgProperty.PwdClassType PwdClass { get; set; }

        public override string ToString() => string.Format(
            "FeatureInfo: Enabled={0} Available={1} Lock={2} Status={3}", 
            IsEnabled, 
            IsAvailable, 
            Lock, 
            Status);
    }
}
