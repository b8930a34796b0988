namespace Syrovio.T4TField.Maui.Contracts
{
    using System;

    /// <summary>
    /// Provides platform specific methods.
    /// </summary>
    public interface IPlatformSpecificCalls
    {
        /// <summary>
        /// Calls a system method, because it can’t be allocated by the GC Collector.
        /// </summary>
        /// <param name="action">Action to be performed</param>
        void BeginInvokeOnMainThread(Action action);
    }
}
