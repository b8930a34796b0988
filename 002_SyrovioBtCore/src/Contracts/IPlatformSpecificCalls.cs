/*
 * Queues an action to run on the platform main thread.
 */
using System;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IPlatformSpecificCalls
    {
        void BeginInvokeOnMainThread(Action action);
    }
}
