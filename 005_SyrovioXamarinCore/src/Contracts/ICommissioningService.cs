/*
 * Exposes the current commissioning, a call that ensures it is started, and an asynchronous
 * create-or-save that returns the commissioning.
 */
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface ICommissioningService
    {
        CurrentCommissioning CurrentCommissioning { get; }

        Task<Commissioning> CreateOrSaveAsync();

        void EnsureStarted();
    }
}
