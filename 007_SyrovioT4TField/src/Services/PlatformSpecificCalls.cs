/*
 * Queues an action on the UI thread through the Xamarin.Forms Device class and returns without
 * waiting for it to run.
 */
using System;
using Syrovio.T4TField.Contracts;
using Xamarin.Forms;

namespace Syrovio.T4TField.Services
{
    public class PlatformSpecificCalls : IPlatformSpecificCalls
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
      
    }
}
