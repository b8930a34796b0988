/*
 * Stores SceneGroupcast records in SQLite through DataStoreBase. After base inserts and saves, it
 * writes relationships through SQLiteNetExtensions, and it adds queries per controller. Plain
 * table queries find rows by controller and name, and matching records are then reloaded with
 * their children.
 */
namespace Syrovio.Bt.Core.Persistence
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Contracts.Persistence;
	using Models.App;
	using SQLiteNetExtensions.Extensions;
	using SQLiteNetExtensionsAsync.Extensions;

    public class SceneGroupcastDataStore : DataStoreBase<SceneGroupcast>, ISceneGroupcastDataStore
	{
		public SceneGroupcastDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
		{
		}

        public override async Task<bool> ExistsAsync(SceneGroupcast entity)
        {
            // An entity counts as existing when a load by its Id returns a row.
            var result = await this.LoadAsync(entity.Id);
            return result != null;
        }

        public override async Task InsertAsync(SceneGroupcast entity)
        {
            // SceneBase's index "UniqueNamePerController" names one index of the database, which the Scene table holds
            await EnsureTableCreated;
            // A unique index over ControllerId and Name makes SQLite reject a second scene with
            // the same name for one controller. It is created before the insert so the rule
            // already applies to this row.
            await this.Connection.CreateIndexAsync("SceneGroupcast_UniqueNamePerController", nameof(SceneGroupcast), new[] { nameof(SceneBase.ControllerId), nameof(SceneBase.Name) }, true);
            await base.InsertAsync(entity);
            // Child relationships are written only after the row exists, since
            // UpdateWithChildrenAsync updates a stored record and its links.
            await this.Connection.UpdateWithChildrenAsync(entity);
        }

        public override async Task SaveOrUpdateAsync(SceneGroupcast entity)
        {
            await base.SaveOrUpdateAsync(entity);
            // Relationships are written after the base save so the row they update is already
            // stored.
            await this.Connection.UpdateWithChildrenAsync(entity);
        }

        public Task<int> CountAllAsync(Guid controllerId)
        {
            var query = this.GetControllerScenesQuery(controllerId);
            return query.CountAsync();
        }
        
		public Task<List<SceneGroupcast>> LoadAllAsync(Guid controllerId)
		{
			// Loads the controller's scenes together with their children in one
			// SQLiteNetExtensions call.
			return Connection.GetAllWithChildrenAsync<SceneGroupcast>(scene => scene.ControllerId == controllerId);
		}

        public async Task<SceneGroupcast> GetSceneByName(Guid controllerId, string sceneName)
        {
            var query = this.GetControllerScenesQuery(controllerId);
            query = query.Where(scene => scene.Name == sceneName);
            
            // Loads the plain row only, to get the Id for the full load below. Gives null when no
            // scene has exactly that name.
            var controllerConfig = await query.FirstOrDefaultAsync();
            if (controllerConfig == null)
            {
                return null;
            }

            var result = await this.Connection.GetWithChildrenAsync<SceneGroupcast>(controllerConfig.Id);
            return result;
        }

        private SQLite.AsyncTableQuery<SceneGroupcast> GetControllerScenesQuery(Guid controllerId)
        {
            // Builds a deferred query that runs only when CountAsync or FirstOrDefaultAsync is
            // awaited.
            var query = this.Connection.Table<SceneGroupcast>();
            query = query.Where(scene => scene.ControllerId == controllerId);
            return query;
        }
    }
}
