// Stand-in for 003 Droid/Services/AndroidUtils (IAndroidUtils, ISystemUtils): closing the app ends the run; the screen
// has no sleep to prevent; it answers as a phone whose location service is on and whose Bluetooth and location
// permissions are granted.
using Syrovio.Bt.Core.Contracts;

namespace FormsHost.Bt
{
    public class AndroidUtils : IAndroidUtils, ISystemUtils
    {
        public void CloseApp()
        {
            Screen.Quit();
        }

        public void PreventControllerSleep(bool shouldPrevent)
        {
            // The text screen does not turn off: there is no keep-screen-on flag to set.
        }

        public bool IsLocationServiceDisabled() => false;

        public bool IsGpsAuthorizationGranted() => true;

        public bool IsBluetoothAuthorizationGranted() => true;
    }
}
