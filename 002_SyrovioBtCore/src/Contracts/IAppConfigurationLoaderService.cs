/*
 * Contract for asynchronously loading the app's configurations as one AppConfigurations object.
 */
using Syrovio.Bt.Core.Models.App;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IAppConfigurationLoaderService
    {
        Task<AppConfigurations> LoadAppConfigurations();
    }
}
