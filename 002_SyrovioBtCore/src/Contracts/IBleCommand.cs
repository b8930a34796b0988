using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    /// <summary>
    /// Represents an async command which can
    /// be executed and returns some kind of result.
    /// </summary>
    public interface IBleCommand
    {
        /// <summary>
        ///  The Task that was result of the async operation.
        /// </summary>
        Task Task { get; }

        /// <summary>
        /// Name of the command.
        /// </summary>
        string Name { get; }

        int CommandTimeout { get; }

        /// <summary>
        /// Executes the command.
        /// </summary>
        void Execute(bool shouldInvokeOnMainThread);

        /// <summary>
        /// Request the cancellation of an executing command.
        /// </summary>
        /// <remarks>
        /// Whilst awaiting <see cref="Task"/> you should check the cancellation
        /// token to see if it has been cancelled, and abort your processing,
        /// cleaning up as needed.
        /// </remarks>
        void Cancel();
    }
}
