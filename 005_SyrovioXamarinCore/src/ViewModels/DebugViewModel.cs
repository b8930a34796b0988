/*
 * Debug screen model with two command properties and a BleDeviceCount text; the constructor
 * creates only AddDeviceCommand, bound to AddController.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System.Windows.Input;

namespace Syrovio.Xamarin.Core.ViewModels
{
	public class DebugViewModel : BaseViewModel
	{
        public ICommand GoToControllersListCommand { get; }
        public ICommand AddDeviceCommand { get; }

        public string BleDeviceCount { get; set; }

        public DebugViewModel()
		{
            // global:: is required because inside Syrovio.Xamarin.Core, the name Xamarin would
            // resolve to Syrovio.Xamarin.
            AddDeviceCommand = new global::Xamarin.Forms.Command(AddController);
        }

        private void AddController()
        {
        }
    }
}
