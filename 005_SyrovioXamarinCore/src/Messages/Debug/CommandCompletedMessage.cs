/*
 * Debug message for a finished command, adding an elapsed-time value to the command kept by the
 * base class.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using Contracts;

    public class CommandCompletedMessage : CommandMessageBase
    {
        public CommandCompletedMessage(IBleCommand command, long elapsedTime)
            : base(command)
        {
            this.ElapsedTime = elapsedTime;
        }

        public long ElapsedTime { get; }
    }
}
