/*
 * Stores DatabaseVersion entities and adds async GetVersion and SetVersion calls that work on a
 * plain int.
 */
using Syrovio.TFTBackend.DatabaseService.Contracts;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.InitalizeDatabaseService
{
    public interface IDatabaseVersionDataStore : IDataStore<DatabaseVersion>
    {
        Task<int> GetVersion();
        Task SetVersion(int version);
    }
}
