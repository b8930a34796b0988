/*
 * Decides whether a controller type's firmware supports a feature by looking up a per-feature
 * firmware range. A ControllersFeatures holds those ranges, the extension methods query them, and
 * the null variant's empty list makes every lookup fail.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Models.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.Bt.Core.Models.App
{
    public class ControllerFeatureVersion
    {
        public ControllerFeaturesType FeatureName;
        public System.Version MinFwVersion;
        public System.Version MaxFwVersion;
    }

    public class ControllersFeatures
    {
        public ControllerTypes ControllerType { get; set; }
        public List<ControllerFeatureVersion> Features {get;set;}
    }

    public static class ControllersFeaturesExtensions
    {
        /// <summary>
        /// Finds the stored entry with the same feature name and takes its MinFwVersion. The result
        /// is true only if that stored minimum exists and the argument's own MinFwVersion is null
        /// or at least that value; the argument's MaxFwVersion is ignored. A null
        /// controllersFeatures or Features list gives false.
        /// </summary>
        public static bool IsFeatureSupported(this ControllersFeatures controllersFeatures, ControllerFeatureVersion feature)
        {
            if (feature == null)
                return false;

            var fwVer = controllersFeatures
                ?.Features
                ?.FirstOrDefault(x => x.FeatureName == feature.FeatureName)
                ?.MinFwVersion;

            return fwVer != null &&
                   (feature.MinFwVersion == null || feature.MinFwVersion.IsGreaterThanOrEqualTo(fwVer));
        }

        /// <summary>
        /// Demo mode returns true before any lookup. Otherwise it finds the entry for featType and
        /// tests fwVer against that entry's MinFwVersion and MaxFwVersion via IsBetweenTo. A
        /// missing entry or list gives false.
        /// </summary>
        public static bool IsFeatureSupported(this ControllersFeatures controllersFeatures,
            ControllerFeaturesType featType,
            System.Version fwVer,
            bool isDemoMode = false)
        {
            //skip this check in demo mode
            if (isDemoMode)
                return true;

            var feature = controllersFeatures
                ?.Features
                ?.FirstOrDefault(x => x.FeatureName == featType);

            if (feature == null)
                return false;

            return fwVer.IsBetweenTo(feature.MinFwVersion, feature.MaxFwVersion);
        }
    }


    /// <summary>
    /// Its empty feature list means both overloads return false, except when demo mode is on.
    /// </summary>
    public class ControllersFeaturesNull : ControllersFeatures
    {
        public ControllersFeaturesNull()
        {
            ControllerType = ControllerTypes.Unknown;
            Features = new List<ControllerFeatureVersion>();
        }
    }
}
