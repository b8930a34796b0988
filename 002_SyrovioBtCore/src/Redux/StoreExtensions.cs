/*
 * Wraps the store's events as observables, attaching a handler on each subscribe and detaching it
 * on dispose.
 */
using System;
using System.Reactive.Linq;

namespace Syrovio.Bt.Core.Redux
{
    public static class StoreExtensions
    {
        public static IObservable<T> ObserveState<T>(this IStore<T> store)
        {
            var changes = Observable.FromEvent(h => store.StateChanged += h, h => store.StateChanged -= h);
            // The event carries no value, so each change re-reads the whole state from the store.
            return changes.Select(_ => store.GetState());
        }

        public static IObservable<object> ObserveActions<T>(this IStore<T> store)
        {
            return Observable.FromEvent<object>(h => store.ActionDispatched += h, h => store.ActionDispatched -= h);
        }
    }
}
