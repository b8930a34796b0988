/*
 * Forwards an action to Xamarin.Forms so that it is queued to run on the UI thread.
 */
using System;

using Xamarin.Forms;
using Syrovio.Xamarin.Core.Contracts;

namespace Syrovio.Xamarin.Core.Services
{
    public class PlatformSpecificCalls : IPlatformSpecificCalls
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
