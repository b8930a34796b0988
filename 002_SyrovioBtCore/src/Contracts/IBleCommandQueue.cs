using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    /// <summary>
    /// Represents an awaitable queue of async commands that
    /// are to be executed and return results in a serial manner.
    /// </summary>
    public interface IBleCommandQueue
    {
        /// <summary>
        /// Awaits all command tasks.
        /// </summary>
        /// <returns>A task whose result is the command output.</returns>
        Task AwaitAll();

        /// <summary>
        /// Enqueues the command.
        /// </summary>
        /// <param name="taskConstructor">Task constructor.</param>
        /// <param name="name">Name.</param>
        /// <param name="commandTimeout">Command timeout.</param>
        /// <remarks>
        /// Free-running commands cannot be awaited.
        /// </remarks>
        /// <returns>The command.</returns>
        Task EnqueueCommand(Func<Task> taskConstructor, string name = "", int commandTimeout = 5000);

        /// <summary>
        /// Enqueues the command.
        /// </summary>
        /// <returns>A task whose result is the command output.</returns>
        /// <param name="taskConstructor">A function which constructs the awaitable task.</param>
        /// <param name="name">Name.</param>
        /// <param name="commandTimeout">Command timeout.</param>
        /// <remarks>
        /// The command is known as a _constructor_ so that all tasks can
        /// be constructed in advance and executed in a serial manner, awaited whenever needed.
        /// </remarks>
        Task<T> EnqueueCommand<T>(Func<Task<T>> taskConstructor, string name = "", int commandTimeout = 5000);

        void EnableGlobalTimeout(bool enable = false, int globalTimeout = 5000);

        void InvokeOnMainThread(bool shouldInvokeOnMainThread = true);
    }
}
