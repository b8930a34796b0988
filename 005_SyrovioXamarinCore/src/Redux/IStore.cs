/*
 * Store contract: Dispatch sends an action, GetState reads the state, and two events announce
 * dispatched actions and state changes.
 */
using System;

namespace Syrovio.Xamarin.Core.Redux
{
    public interface IStore<out TState>
    {
        object Dispatch(object action);

        TState GetState();

        event Action StateChanged;

        event Action<object> ActionDispatched;
    }
}
