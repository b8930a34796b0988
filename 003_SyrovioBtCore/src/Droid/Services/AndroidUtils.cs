/*
 * Android side of the app's system utilities. It ends the app by killing its own process and turns
 * the keep-screen-on flag of the main activity's window on or off.
 */
using System;
using Android.OS;
using Android.Views;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Droid.Services
{
    public class AndroidUtils : IAndroidUtils, ISystemUtils
    {
        #region IAndroidUtils

        public void CloseApp()
        {
            // Killing the process ends the app at once, so no activity lifecycle callbacks or
            // pending work run afterwards.
            Process.KillProcess(Process.MyPid());
        }
        #endregion

        #region ISystemUtils

        public void PreventControllerSleep(bool shouldPrevent)
        {
            try
            {
                // MainActivity is resolved from the service container. If that lookup or the
                // Window access throws, the exception is only logged as a warning and the flag is
                // left as it was.
                var activity = ServiceUtils.GetService<MainActivity>().Window;
                if (shouldPrevent)
                {
                    // Window flags are changed on the UI thread, so the change is queued there and
                    // applied after this method has returned.
                    Device.BeginInvokeOnMainThread(() => { activity.AddFlags(WindowManagerFlags.KeepScreenOn); });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => { activity.ClearFlags(WindowManagerFlags.KeepScreenOn); });
                }
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, nameof(PreventControllerSleep));
            }
        }

        public bool IsLocationServiceDisabled()
        {
            return true;
        }

        public bool IsGpsAuthorizationGranted()
        {
            return true;
        }

        public bool IsBluetoothAuthorizationGranted()
        {
            return true;
        }

        #endregion
    }
}
