using System;

namespace Syrovio.Bt.Core.Redux
{
    // Holds the state, dispatches actions and notifies about state changes
    public interface IStore<out TState>
    {
        object Dispatch(object action);

        TState GetState();

        event Action StateChanged;

        event Action<object> ActionDispatched;
    }
}
