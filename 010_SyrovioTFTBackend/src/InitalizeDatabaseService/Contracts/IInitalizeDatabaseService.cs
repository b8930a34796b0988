/*
 * A single async Initialize call for setting up the database.
 */
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.InitalizeDatabaseService.Contracts
{
    public interface IInitalizeDatabaseService
    {
        Task Initialize();
    }
}
