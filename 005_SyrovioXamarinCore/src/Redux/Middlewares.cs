/*
 * A middleware takes the store and returns a function that wraps one Dispatcher in another.
 */
using System;

namespace Syrovio.Xamarin.Core.Redux
{
    public delegate object Dispatcher(object action);

    public delegate Func<Dispatcher, Dispatcher> Middleware<in TState>(IStore<TState> store);
}
