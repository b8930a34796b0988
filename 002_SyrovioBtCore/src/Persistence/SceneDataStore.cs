/*
 * Stores scenes and answers per-controller queries; count, load and lookup by name all start from
 * one query filtered on ControllerId, so they always see the same set of scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Persistence
{
    public class SceneDataStore : DataStoreBase<Scene>, ISceneDataStore
    {
        public SceneDataStore(IConnectionProvider connectionProvider) : base(connectionProvider) { }

        public override async Task<bool> ExistsAsync(Scene entity)
        {
            return null != await LoadAsync(entity.Id);
        }

        /// <summary>
        /// Overloads the base CountAllAsync, which counts every scene in the table regardless of
        /// controller.
        /// </summary>
        public Task<int> CountAllAsync(Guid controllerId)
        {
            return this.GetControllerScenesQuery(controllerId).CountAsync();
        }

        public Task<List<Scene>> LoadAllAsync(Guid controllerId)
        {
            return this.GetControllerScenesQuery(controllerId).ToListAsync();
        }

        /// <summary>
        /// Returns the first scene with exactly this name for the controller, or null when none
        /// matches; name uniqueness is not checked here.
        /// </summary>
        public Task<Scene> GetSceneByName(Guid controllerId, string sceneName)
        {
            return
                this.GetControllerScenesQuery(controllerId)
                    .Where(scene => scene.Name == sceneName)
                    .FirstOrDefaultAsync();
        }

        private SQLite.AsyncTableQuery<Scene> GetControllerScenesQuery(Guid controllerId)
        {
            return Connection.Table<Scene>().Where(scene => scene.ControllerId == controllerId);
        }
    }
}
