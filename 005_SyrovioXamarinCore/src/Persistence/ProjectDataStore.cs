/*
 * Stores projects together with their controller relation through SQLiteNetExtensions. Inserts and
 * saves write the project row first, then the relation. Removal first detaches every loaded
 * controller by clearing its project link, so those controllers stay stored without a project.
 */
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Models.App;
using SQLiteNetExtensionsAsync.Extensions;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class ProjectDataStore : DataStoreBase<Project>, IProjectDataStore
    {
        public ProjectDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public async override Task<bool> ExistsAsync(Project entity)
        {
            var project = await LoadAsync(entity.Id);
            return project != null;
        }

        /// <summary>
        /// Loads the project by id with its Controllers filled in.
        /// </summary>
        public Task<Project> LoadWithControllersAsync(int id)
        {
            return Connection.GetWithChildrenAsync<Project>(id);
        }

        public async override Task SaveOrUpdateAsync(Project entity)
        {
            // The base write must come first so the project row exists before its relation is
            // written.
            await base.SaveOrUpdateAsync(entity);
            await Connection.UpdateWithChildrenAsync(entity);
        }

        public async override Task InsertAsync(Project entity)
        {
            await base.InsertAsync(entity);
            await Connection.UpdateWithChildrenAsync(entity);
        }

        /// <summary>
        /// Writes the row and its relation together, without the base adapter step.
        /// </summary>
        public override Task UpdateAsync(Project entity)
        {
            return Connection.UpdateWithChildrenAsync(entity);
        }

        /// <summary>
        /// Fills Controllers on the given instance and returns that same instance.
        /// </summary>
        public async Task<Project> LoadControllersAsync(Project entity)
        {
            await Connection.GetChildrenAsync(entity);
            return entity;
        }

        /// <summary>
        /// The order matters: detach the controllers, write the now-empty relation, and only then
        /// delete the project row.
        /// </summary>
        public async override Task RemoveAsync(Project entity)
        {
            await RemoveDeviceJoin(entity);
            await UpdateAsync(entity);
            await base.RemoveAsync(entity);
        }

        private async Task RemoveDeviceJoin(Project entity)
        {
            // Only controllers already loaded into Controllers are detached. If the list was never
            // loaded, nothing is cleared.
            if (entity.Controllers != null)
            {
                foreach (var controller in entity.Controllers)
                {
                    controller.ProjectId = null;
                    controller.Project = null;
                }
                await UpdateAsync(entity);
            }
            // Clearing the list makes the following update write an empty relation.
            entity.Controllers = null;
        }
    }
}
