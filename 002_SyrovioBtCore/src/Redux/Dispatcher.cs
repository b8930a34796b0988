namespace Syrovio.Bt.Core.Redux
{
    // Dispatches an action (e.g. notifies to Redux framework that some actions should be dispatched)
    // Delegate definitions
    public delegate object Dispatcher(object action);
}
