/*
 * Queues BLE work as task factories, so callers pass in how to start an operation rather than a
 * running task. Each command takes an optional name and a timeout that defaults to 5000.
 */
using System;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBleCommandQueue
    {
        Task AwaitAll();
        Task EnqueueCommand(Func<Task> taskConstructor, string name = "", int commandTimeout = 5000);
        Task<T> EnqueueCommand<T>(Func<Task<T>> taskConstructor, string name = "", int commandTimeout = 5000);
        void EnableGlobalTimeout(bool enable = false, int globalTimeout = 5000);
        void InvokeOnMainThread(bool shouldInvokeOnMainThread = true);
    }
}
