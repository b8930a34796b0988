/*
 * Completes immediately with a newly constructed, default AppConfigurations; because the method is
 * virtual, a derived loader can override it to supply other data.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Services
{
    public class AppConfigurationLoaderService : IAppConfigurationLoaderService
    {
        /// <inheritdoc cref="IAppConfigurationLoaderService.LoadAppConfigurations"/>
        public virtual Task<AppConfigurations> LoadAppConfigurations()
        {
            return Task.FromResult(new AppConfigurations());
        }
    }
}
