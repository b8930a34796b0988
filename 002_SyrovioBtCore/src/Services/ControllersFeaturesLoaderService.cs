/*
 * Returns an empty feature list, built on the thread pool; the method is virtual, so subclasses
 * can supply real data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Services
{
    public class ControllersFeaturesLoaderService : IControllersFeaturesLoaderService
    {
        public virtual Task<List<ControllersFeatures>> LoadControllersFeatures()
        {
            return Task.Run(() =>
            {
                return new List<ControllersFeatures>();
            });
        }
    }
}
