/*
 * Builds every feature object in this assembly at construction, tags each with its FeatureType,
 * and keeps them for lookups and lock-status refreshes. The constructor fills the
 * type-to-FeatureType map before scanning, because the scan constructs each feature and at once
 * looks up its concrete type in that map. Each instance is registered in the MvvmCross IoC
 * container as a singleton under its interfaces, then added to the list that the query methods
 * read. UpdateFeatureList later rewrites each feature's Info from its Enabled flag and from the
 * key service's protection locks for its permission indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using MvvmCross;
using MvvmCross.IoC;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.DataModel.Feature;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel
{
    /// <summary>
    /// The feature manager initializes all features and keep track of
    /// the feature availablility.
    /// </summary>
    public class FeatureManager : IFeatureManager
    {

        /// <summary>
        /// Feature instances in scan order; these are the same objects the IoC container hands out
        /// as singletons, so changes to their Info are seen through both.
        /// </summary>
        private List<IFeature> features;
        /// <summary>
        /// Maps a concrete feature class to its FeatureType; a scanned class with no entry here
        /// makes the lookup in GetFeatureType throw KeyNotFoundException, so each new feature class
        /// needs a line below.
        /// </summary>
        private IDictionary<Type, FeatureType> featureDictionary;

        public FeatureManager()
        {
            features = new List<IFeature>();

            #region Feature Mapping Dictionary

            // Add throws ArgumentException on a repeated key, so each class may appear only once.
            Dictionary<Type, FeatureType> dict = new Dictionary<Type, FeatureType>();
            dict.Add(typeof(AstroDimFeature), FeatureType.AstroDIM);
            dict.Add(typeof(ConstantLumenFeature), FeatureType.ConstantLumen);
            dict.Add(typeof(DriverGuardFeature), FeatureType.DriverGuard);
            dict.Add(typeof(EmergencyModeFeature), FeatureType.EmergencyMode);
            dict.Add(typeof(EndOfLifeFeature), FeatureType.EndOfLife);
            dict.Add(typeof(LampOperatingTimeFeature), FeatureType.LampOperatingTime);
            dict.Add(typeof(MainsDimFeature), FeatureType.MainsDIM);
            dict.Add(typeof(OperatingCurrentFeature), FeatureType.OperatingCurrent);
            dict.Add(typeof(PresenceDetectionFeature), FeatureType.PresenceDetection);
            dict.Add(typeof(StepDimFeature), FeatureType.StepDIM);
            dict.Add(typeof(ThermalProtectionFeature), FeatureType.ThermalProtection);
            dict.Add(typeof(TuningFactorFeature), FeatureType.TuningFactor);
            dict.Add(typeof(CorridorFeature), FeatureType.Corridor);
            dict.Add(typeof(DexalPSUFeature), FeatureType.DexalPSU);
            dict.Add(typeof(DimToDarkFeature), FeatureType.DimToDark);
            dict.Add(typeof(LuminaireInfoFeature), FeatureType.LuminaireInfo);
            dict.Add(typeof(MonitoringDataFeature), FeatureType.MonitoringData);
            dict.Add(typeof(SoftSwitchOffFeature), FeatureType.SoftSwitchOff);
            dict.Add(typeof(TouchDimFeature), FeatureType.TouchDim);
            dict.Add(typeof(PowerOnDelayFeature), FeatureType.PowerOnDelay);
            
            featureDictionary = dict;

            #endregion

            // Must run after featureDictionary is assigned, since each construction step looks up
            // the map.
            CreateAndRegisterFeatures();
        }


        private void CreateAndRegisterFeatures()
        {
            // Collects the assembly's creatable classes whose names end in "Feature", each paired
            // with the interfaces it implements as its service types.
            var types =
                 typeof(FeatureManager).GetTypeInfo().Assembly.CreatableTypes()
                     .EndingWith("Feature")
                     .AsInterfaces();


            foreach (var type in types)
            {
                // IoCConstruct builds the instance and resolves its constructor parameters from
                // the container; the cast throws InvalidCastException if the class does not
                // implement IFeature.
                var feat = (IFeature)Mvx.IoCProvider.IoCConstruct(type.ImplementationType);
                // Info is set before registration, so no instance resolved from the container
                // lacks its FeatureInfo. Registering the one instance under every interface makes
                // each interface resolve to this same object.
                InitFeatureInfo(feat);

                // register as all the optional types
                foreach (var service in type.ServiceTypes)
                    Mvx.IoCProvider.RegisterSingleton(service, feat);

                // An exception anywhere in this loop propagates out of the constructor, so no
                // FeatureManager is built.
                features.Add(feat);

            }
        }


        private void InitFeatureInfo(IFeature feat)
        {
            // Replaces any Info the feature held with a fresh FeatureInfo carrying only the mapped
            // type; enabled and lock state are filled in later by UpdateFeatureList.
            feat.Info = new FeatureInfo();
            feat.Info.FeatureType = GetFeatureType(feat.GetType());
        }

        private FeatureType GetFeatureType(Type feature)
        {
            return featureDictionary[feature];
        }


        /// <summary>
        /// Returns all features registered in iOC
        /// </summary>
        public List<IFeature> GetFeatureList()
        {
            // Returns the internal list itself, not a copy, so callers that add or remove items
            // change the manager's state.
            return features;
        }

        /// <summary>
        /// Returns all features info items registered in iOC
        /// </summary>
        /// <returns>The all features info list.</returns>
        public List<IFeatureInfo> GetAllFeaturesInfoList()
        {
            // Builds a new list on each call, but its items are the features' live Info objects.
            return features.Select(f => f.Info).ToList();
        }

        /// <summary>
        /// Returns the featureInfo of given type
        /// </summary>
        /// <returns>The feature info by type.</returns>
        /// <param name="featureType">Feature type.</param>
        public IFeatureInfo GetFeatureInfoByType(FeatureType featureType)
        {
            // Returns the Info of the first feature whose type matches, or null when no feature
            // has that type.
            return features.Where(feature => feature.Info.FeatureType == featureType)
                .Select(f => f.Info)
                .FirstOrDefault();
        }

        /// <summary>
        /// Updates the lock status information for all features
        /// based on the features protection locks
        /// and the InfoItem lock status of the keyService.
        /// </summary>
        public void UpdateFeatureList()
        {
            Logger.TaggedTrace("FeatureManager", "UpdateFeatureList starting ...");

            // Resolved on every call rather than stored, so the container must hold an IKeyService
            // by the time this runs.
            IKeyService keyService = Mvx.IoCProvider.Resolve<IKeyService>();
            foreach(IFeature feature in features)
            {
                feature.Info.IsEnabled = feature.Enabled;
                // Starts at None, so a feature with no permission indexes ends up with no lock.
                ProtectionLock overallFeatureLock = ProtectionLock.None;

                foreach(int index in feature.PermissionIndexes)
                {
                    ProtectionLock infoItemLock = keyService.GetProtectionLock(index);
                    // Keeps the highest lock by enum value across the indexes; for locks None and
                    // a higher-valued lock, the higher one wins.
                    if(infoItemLock > overallFeatureLock)
                    {
                        overallFeatureLock = infoItemLock;
                    }
                }

                feature.Info.Lock = overallFeatureLock;
                Logger.TaggedTrace("FeatureManager", String.Format(" Feature: {0} Info: {1}", feature.Name, feature.Info));
            }

            Logger.TaggedTrace("FeatureManager", "UpdateFeatureList done");
        }
    }
}
