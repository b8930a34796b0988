/*
 * Abstract base holding the IBleCommand for command debug messages; only subclasses construct it.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using Contracts;

    public abstract class CommandMessageBase
    {
        protected CommandMessageBase(IBleCommand command)
        {
            this.Command = command;
        }

        public IBleCommand Command { get; }
    }
}
