/*
 * Stores projects and keeps the link between a project and its controllers through
 * SQLiteNetExtensions. Inserts and upserts first write the project row through the base class,
 * then call UpdateWithChildrenAsync so its controller relations are written too. Removal detaches
 * every controller from the project before the row is deleted.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Helpers;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace Syrovio.Bt.Core.Persistence
{
    public class ProjectDataStore : DataStoreBase<Models.App.Project>, IProjectDataStore
    {
        public ProjectDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(Models.App.Project entity)
        {
            return null != await LoadAsync(entity.Id);
        }

        /// <summary>
        /// Loads the project by its integer key with its related controllers filled in.
        /// </summary>
        public Task<Models.App.Project> LoadWithControllersAsync(int id)
        {
            return Connection.GetWithChildrenAsync<Models.App.Project>(id);
        }


        public override async Task SaveOrUpdateAsync(Models.App.Project entity)
        {
            await base.SaveOrUpdateAsync(entity);

            await Connection.UpdateWithChildrenAsync(entity);
        }

        public override async Task InsertAsync(Models.App.Project entity)
        {
            await base.InsertAsync(entity);

            await Connection.UpdateWithChildrenAsync(entity);
        }

        public override Task UpdateAsync(Models.App.Project entity)
        {
            return Connection.UpdateWithChildrenAsync(entity);
        }

        public async Task<Models.App.Project> LoadControllersAsync(Models.App.Project entity)
        {
            await Connection.GetChildrenAsync(entity);
            return entity;
        }

        /// <summary>
        /// Controllers are cleared and saved before the delete, so none keeps this project's
        /// ProjectId once the row is gone.
        /// </summary>
        public override async Task RemoveAsync(Models.App.Project entity)
        {
            //first remove join table row
            await RemoveDeviceJoin(entity);
            await UpdateAsync(entity);
            await base.RemoveAsync(entity);
        }

        private async Task RemoveDeviceJoin(Models.App.Project entity)
        {
            if (entity.Controllers != null)
            {
                foreach (var device in entity.Controllers)
                {
                    device.ProjectId = null;
                    device.Project = null;
                }

                await UpdateAsync(entity);
            }
            // Clearing the list after saving means the later UpdateAsync in RemoveAsync writes the
            // project with no controllers.
            entity.Controllers = null;
        }
    }
}
