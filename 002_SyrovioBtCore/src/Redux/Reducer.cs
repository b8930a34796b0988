namespace Syrovio.Bt.Core.Redux
{
    // processes the action sent by the Dispatcher
    public delegate TState Reducer<TState>(TState previousState, object action);
}
