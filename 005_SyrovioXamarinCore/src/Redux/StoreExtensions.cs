/*
 * Turns the store's StateChanged and ActionDispatched events into observables. Each state change
 * emits the state read from the store at that moment, and each dispatched action is emitted as an
 * object.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Syrovio.Xamarin.Core.Redux {

    public static class StoreExtensions
    {
        public static IObservable<T> ObserveState<T>(this IStore<T> store)
        {
            var observeStateChange = Observable.FromEvent(h => store.StateChanged += h, h => store.StateChanged -= h);
            return observeStateChange.Select(_ => store.GetState());
        }

        public static IObservable<object> ObserveActions<T>(this IStore<T> store)
        {
            return Observable.FromEvent<object>(h => store.ActionDispatched += h, h => store.ActionDispatched -= h);
        }
    }
}
