/*
 * Wraps Device.BeginInvokeOnMainThread behind an interface so callers can queue work onto the UI
 * thread.
 */
using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Services
{
    public class PlatformSpecificCalls : IPlatformSpecificCalls
    {
        public void BeginInvokeOnMainThread(System.Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
