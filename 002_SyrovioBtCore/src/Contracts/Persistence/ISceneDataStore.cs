/*
 * Adds scene queries scoped to one controller's Guid: a count, the full list and a lookup by scene
 * name, all asynchronous.
 */
using Syrovio.Bt.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface ISceneDataStore : IDataStore<Scene>
    {
        Task<int> CountAllAsync(Guid controllerId);
        Task<List<Scene>> LoadAllAsync(Guid controllerId);
        Task<Scene> GetSceneByName(Guid controllerId, string sceneName);
    }
}
