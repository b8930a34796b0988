/*
 * Adds Project loads that also bring in the project's controllers, either by integer id or from an
 * existing Project entity.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface IProjectDataStore : IDataStore<Project>
    {
        Task<Project> LoadWithControllersAsync(int id);

        Task<Project> LoadControllersAsync(Project entity);
    }
}
