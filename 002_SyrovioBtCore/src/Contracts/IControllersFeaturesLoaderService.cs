/*
 * Asynchronously loads a list of ControllersFeatures, the type IAppConfigurationService exposes.
 */
using Syrovio.Bt.Core.Models.App;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IControllersFeaturesLoaderService
    {
        Task<List<ControllersFeatures>> LoadControllersFeatures();
    }
}
