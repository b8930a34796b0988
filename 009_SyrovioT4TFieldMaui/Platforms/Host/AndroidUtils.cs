// Stand-in for the Android AndroidUtils that MainApplication registers (IAndroidUtils, ISystemUtils; the class is in no
// part): closing the app ends the run; the text screen does not sleep, so there is nothing to prevent.
using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Platforms
{
    public class AndroidUtils : IAndroidUtils, ISystemUtils
    {
        public void CloseApp()
        {
            MauiHost.Screen.Quit();
        }

        public void PreventDeviceSleep(bool shouldPrevent)
        {
            // The text screen does not turn off: there is no keep-screen-on flag to set.
        }
    }
}
