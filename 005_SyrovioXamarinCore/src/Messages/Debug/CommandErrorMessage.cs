/*
 * Debug message for a failed command with elapsed time; it holds no exception object.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using Contracts;

    public class CommandErrorMessage : CommandMessageBase
    {
        public CommandErrorMessage(IBleCommand command, long elapsedTime)
            : base(command)
        {
            this.ElapsedTime = elapsedTime;
        }

        public long ElapsedTime { get; }
    }
 }
