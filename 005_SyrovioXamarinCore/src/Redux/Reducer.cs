/*
 * Builds the next state from the previous state and a single action.
 */
namespace Syrovio.Xamarin.Core.Redux
{
    public delegate TState Reducer<TState>(TState previousState, object action);
}
