/*
 * Debug message for a queued command, adding the queue count supplied by the publisher.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using Contracts;

    public class CommandEnqueuedMessage : CommandMessageBase
    {
        public CommandEnqueuedMessage(IBleCommand command, int queueCount)
            : base(command)
        {
            this.QueueCount = queueCount;
        }

        public int QueueCount { get; }
    }
}
