/*
 * A queued BLE operation with its task, name and timeout, which can be started or cancelled.
 */
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBleCommand
    {
        Task Task { get; }
        string Name { get; }
        int CommandTimeout { get; }
        void Execute(bool shouldInvokeOnMainThread);
        void Cancel();
    }
}
