/*
 * Exposes app-wide configuration: the app style, app features, special users and
 * per-controller-type feature tables, all filled by the async LoadConfigurationsAsync. Callers
 * then ask whether an app feature, a controller type or a controller feature is supported.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IAppConfigurationService
    {
        AppStyle SettingStyle { get; }
        IList<AppFeature> AppConfigurations { get; }
        IList<UserWithPermissions> AppSpecialUsersList { get; }

        IList<ControllersFeatures> AppControllerConfigurations { get; }

        Task LoadConfigurationsAsync();

        bool IsAppFeatureSupported(AppFeaturesType appFeaturesType);
        bool IsControllerTypeSupported(ControllerTypes controllerType);
        /// <summary>
        /// Checks a feature against an explicitly given controller type and firmware version;
        /// isDemoMode defaults to false.
        /// </summary>
        bool IsControllerFeatureSupported(ControllerFeaturesType controllerFeaturesType, ControllerTypes controllerType, Version firmwareVersion, bool isDemoMode = false);
        bool IsControllerFeatureSupportedByAnyControllerVersion(ControllerFeaturesType controllerFeaturesType, ControllerTypes controllerType);
        void LoadControllerFeaturesSupported(ControllerTypes controllerType, Version firmwareVersion, bool isDemoMode = false);
        /// <summary>
        /// Takes only the feature, with no controller type or firmware version, unlike the
        /// four-argument overload above.
        /// </summary>
        bool IsControllerFeatureSupported(ControllerFeaturesType controllerFeatures);
    }
}
