/*
 * Sets the timer menu's page title from resources. The dialog and Bluetooth services passed to the
 * constructor are not stored.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.TimerScheduler
{
    [Permission(AppType.Config)]
    public class MainTimerViewModel : ConnectionBaseViewModel
    {
        public MainTimerViewModel(IUserDialogs userDialogs, IBluetoothService bluetoothService)
        {
            Title = AppResources.Timer_MnuMain;
        }
    }
}
