/*
 * Holds the app's feature configuration and the per-controller feature tables, and answers whether
 * a feature is available. LoadConfigurationsAsync fills both from the two loader services. Until
 * it runs, every list property returns a new empty list, so queries return false or the
 * null-object result. App features are filtered by the current user's permission from
 * IUserService. Controller queries take the first entry matching the ControllerType and fall back
 * to ControllersFeaturesNull on a miss. LoadControllerFeaturesSupported caches one connected
 * controller's features, and the single-argument IsControllerFeatureSupported reads that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Services
{
    public class AppConfigurationService : IAppConfigurationService
    {
        private readonly IAppConfigurationLoaderService _appConfigurationLoaderService;
        private readonly IControllersFeaturesLoaderService _controllersFeaturesLoaderService;
        private readonly IUserService _userService;
        private AppConfigurations _appConfigurations;
        private List<ControllersFeatures> _appControllersConfigurations;

        /// <summary>
        /// Feature values supported by the connected controller. It is null until
        /// LoadControllerFeaturesSupported runs, and each call replaces it entirely.
        /// </summary>
        private List<ControllerFeaturesType> _appConnectedControllerFeatures;

        public AppConfigurationService(
            IAppConfigurationLoaderService appConfigurationLoaderService,
            IControllersFeaturesLoaderService controllersFeaturesLoaderService,
            IUserService userService)
        {
            _appConfigurationLoaderService = appConfigurationLoaderService;
            _controllersFeaturesLoaderService = controllersFeaturesLoaderService;
            _userService = userService;
        }

        /// <inheritdoc cref="IAppConfigurationService.SettingStyle"/>
        public virtual AppStyle SettingStyle => _appConfigurations?.Style ?? new AppStyle();

        /// <inheritdoc cref="IAppConfigurationService.AppConfigurations"/>
        public virtual IList<AppFeature> AppConfigurations => _appConfigurations?.FeaturesList ?? new List<AppFeature>();
        /// <summary>
        /// When nothing is loaded, each read returns a new empty list, so additions to it are not
        /// kept.
        /// </summary>
        public virtual IList<UserWithPermissions> AppSpecialUsersList => _appConfigurations?.AppSpecialUsersList ?? new List<UserWithPermissions>();

        /// <inheritdoc cref="IAppConfigurationService.AppControllerConfigurations"/>
        public virtual IList<ControllersFeatures> AppControllerConfigurations => _appControllersConfigurations ?? new List<ControllersFeatures>();

        /// <inheritdoc cref="IAppConfigurationService.LoadConfigurationsAsync"/>
        public virtual async Task LoadConfigurationsAsync()
        {
            // The loads run one after the other, so the controller table is replaced only after
            // the app configuration load has completed.
            _appConfigurations = await _appConfigurationLoaderService.LoadAppConfigurations();

            _appControllersConfigurations = await _controllersFeaturesLoaderService.LoadControllersFeatures();
        }

        /// <inheritdoc cref="IAppConfigurationService.IsAppFeatureSupported(AppFeaturesType)"/>
        public bool IsAppFeatureSupported(AppFeaturesType appFeaturesType)
        {
            var userPermission = _userService.GetUserPermissions();
            // A feature counts as supported when any entry names it with a Permission at least the
            // user's. For example, a user permission of 2 passes an entry with Permission 3 but
            // not one with Permission 1.
            var result = (from x in AppConfigurations
                where x.FeatureName == appFeaturesType && x.Permission >= userPermission
                select x).Any();

            return result;
        }

        /// <inheritdoc cref="IAppConfigurationService.IsControllerTypeSupported"/>
        public virtual bool IsControllerTypeSupported(ControllerTypes controllerType)
        {
            var features = GetControllerFeatures(x => x.ControllerType == controllerType);

            // A miss yields a ControllersFeaturesNull, so this type test tells whether a real
            // entry matched.
            var notSupported = features is ControllersFeaturesNull;

            return !notSupported;
        }

        /// <inheritdoc cref="IAppConfigurationService.IsControllerFeatureSupported"/>
        public bool IsControllerFeatureSupported(ControllerFeaturesType controllerFeaturesType, ControllerTypes controllerType, Version firmwareVersion, bool isDemoMode = false)
        {
            var features = GetControllerFeatures(x => x.ControllerType == controllerType);

            // An entry whose ControllerType is Unknown returns false here, before any feature or
            // firmware check.
            if (features.ControllerType == ControllerTypes.Unknown)
            {
                return false;
            }

            return features.IsFeatureSupported(controllerFeaturesType, firmwareVersion, isDemoMode);
        }

        public bool IsControllerFeatureSupportedByAnyControllerVersion(ControllerFeaturesType controllerFeaturesType, ControllerTypes controllerType)
        {
            var features = GetControllerFeatures(x => x.ControllerType == controllerType);

            // Builds a requirement for the feature with MinFwVersion left null and hands it to the
            // matched entry, or to the null object on a miss.
            var controllerFeaturesVersion = new ControllerFeatureVersion()
            {
                FeatureName = controllerFeaturesType,
                MinFwVersion = null,
            };

            return features.IsFeatureSupported(controllerFeaturesVersion);
        }

        public void LoadControllerFeaturesSupported(ControllerTypes controllerType, Version firmwareVersion, bool isDemoMode = false)
        {
            // The cache is reset first, so an unmatched controller type leaves it empty instead of
            // keeping the previous controller's features.
            _appConnectedControllerFeatures = new List<ControllerFeaturesType>();
            var connectedController = AppControllerConfigurations.FirstOrDefault(x => x.ControllerType == controllerType);

            if (connectedController != null)
            {
                // Every value of ControllerFeaturesType is tested against the firmware version and
                // demo flag, and only the supported ones are cached.
                foreach (ControllerFeaturesType feature in Enum.GetValues(typeof(ControllerFeaturesType)))
                {
                    if (connectedController.IsFeatureSupported(feature, firmwareVersion, isDemoMode))
                    {
                        _appConnectedControllerFeatures.Add(feature);
                    }
                }
            }
        }

        public bool IsControllerFeatureSupported(ControllerFeaturesType controllerFeatures)
        {
            // Reads only the cache. It returns false before LoadControllerFeaturesSupported has
            // run and for any feature the last loaded controller lacks.
            return _appConnectedControllerFeatures?.Contains(controllerFeatures) ?? false;
        }

        private ControllersFeatures GetControllerFeatures(System.Func<ControllersFeatures, bool> func)
        {
            // When several entries share a ControllerType, the first one wins.
            return AppControllerConfigurations.FirstOrDefault(func) ?? new ControllersFeaturesNull();
        }
    }
}
