/*
 * Debug message for a started command, holding only the command from the base.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using Contracts;

    public class CommandStartedMessage : CommandMessageBase
    {
        public CommandStartedMessage(IBleCommand command)
            : base(command)
        {
        }
    }
}
