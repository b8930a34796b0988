/*
 * Queues an action on the UI thread through Xamarin.Forms and returns without waiting for it.
 */
using System;
using Xamarin.Forms;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Services
{
    public class PlatformSpecificCalls : IPlatformSpecificCalls
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
