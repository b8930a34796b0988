/*
 * Assembles an AppConfigurations from values compiled into the app: the special users come from
 * AppPermission, and the style colors and feature list come from AppConfiguration.Settings.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Shared;

namespace Syrovio.Bt.Control.Shared.Services
{
    public class AppConfigurationLoaderFromClassFileService : AppConfigurationLoaderService
    {
        public override Task<AppConfigurations> LoadAppConfigurations()
        {
            AppConfigurations appConfigurations = new AppConfigurations
            {
                AppSpecialUsersList = AppPermission.AppSpecialUsersList
            };

            appConfigurations.Style.ReplaceColors(AppConfiguration.Settings.Styles);
            appConfigurations.FeaturesList = AppConfiguration.Settings.AppFeatures;
            // Nothing here is asynchronous, so the override returns a task that has already
            // completed.
            return Task.FromResult(appConfigurations);
        }
    }
}
