/*
 * Holds the current commissioning, ensures one is started, and creates or saves it asynchronously.
 */
using Syrovio.Bt.Core.Models.App;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ICommissioningService
    {
        CurrentCommissioning CurrentCommissioning { get; }
        Task<Commissioning> CreateOrSaveAsync();
        void EnsureStarted();
    }
}
