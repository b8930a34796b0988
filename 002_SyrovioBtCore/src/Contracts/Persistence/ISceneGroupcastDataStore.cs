/*
 * Mirrors the scene store's per-controller queries for SceneGroupcast records; the name lookup
 * keeps the GetSceneByName name but returns a SceneGroupcast.
 */
using Syrovio.Bt.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface ISceneGroupcastDataStore : IDataStore<SceneGroupcast>
    {
        Task<int> CountAllAsync(Guid controllerId);
        Task<List<SceneGroupcast>> LoadAllAsync(Guid controllerId);
        Task<SceneGroupcast> GetSceneByName(Guid controllerId, string sceneName);
    }
}
