/*
 * Stores ControllerInfo records and loads them by Guid, by serial number, by filter, or as those
 * with no project.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface IKnownControllersDataStore : IDataStore<ControllerInfo>
    {
        /// <summary>
        /// Lookups by Guid and by serial number are separate, so a record can be found through
        /// either identity.
        /// </summary>
        Task<ControllerInfo> LoadControllerByIdNumberAsync(Guid id);

        Task<ControllerInfo> LoadControllerBySerialNumberAsync(string serialNumber);

        Task<List<ControllerInfo>> LoadFilteredControllersAsync(Filter filter);

        Task<List<ControllerInfo>> LoadControllersWithNoProjectAsync();
    }
}
