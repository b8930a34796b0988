/*
 * Stores scenes and answers queries scoped to one controller. Counting, loading and lookup by name
 * all start from one base query filtered on ControllerId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Models.App;
using SQLite;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class SceneDataStore : DataStoreBase<Scene>, ISceneDataStore
    {
        public SceneDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public async override Task<bool> ExistsAsync(Scene entity)
        {
            var scene = await LoadAsync(entity.Id);
            return scene != null;
        }

        /// <summary>
        /// This overload counts only the scenes of the given controller, unlike the base
        /// CountAllAsync.
        /// </summary>
        public Task<int> CountAllAsync(Guid controllerId)
        {
            return GetControllerScenesQuery(controllerId).CountAsync();
        }

        public Task<List<Scene>> LoadAllAsync(Guid controllerId)
        {
            return GetControllerScenesQuery(controllerId).ToListAsync();
        }

        public Task<Scene> GetSceneByName(Guid controllerId, string sceneName)
        {
            // Returns the first matching scene, or null when that controller has no scene with
            // this name.
            return GetControllerScenesQuery(controllerId).Where(scene => scene.Name == sceneName).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Shared starting query that restricts scenes to a single controller.
        /// </summary>
        private AsyncTableQuery<Scene> GetControllerScenesQuery(Guid controllerId)
        {
            return Connection.Table<Scene>().Where(scene => scene.ControllerId == controllerId);
        }
    }
}
