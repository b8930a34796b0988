/*
 * Shares configuration profiles, controller infos, an HTML page under a file name, or a database
 * file with a password, each asynchronously.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IShareService
    {
        Task ShareProfilesAsync(IList<Configuration> configuration);
        Task ShareControllersAsync(IList<ControllerInfo> controllers);
        Task ShareHtmlPageAsync(string html, string fileName);
        Task ShareDbAsync(string filename, string password);
    }
}
