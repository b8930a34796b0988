/*
 * Supplies controller features from the compiled AppControllersConfiguration table, wrapped in an
 * already completed task because no I/O is done.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Services;

namespace Syrovio.Bt.Shared.Services
{
    public class ControllersFeaturesLoaderFromClassFileService : ControllersFeaturesLoaderService
    {
        public override Task<List<ControllersFeatures>> LoadControllersFeatures()
        {
            return Task.FromResult(AppControllersConfiguration.ControllersConfiguration);
        }
    }
}
