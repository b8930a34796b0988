using System;

namespace Syrovio.Bt.Core.Redux
{
    // intercepts dispatch of Redux framework. e.g. I want to intercept Dispatch.PrintMessage
    // than first argument is a thunk (action), and second argument is a Dispatcher
    // Delegate definitions
    public delegate Func<Dispatcher, Dispatcher> Middleware<in TState>(IStore<TState> store);
}
