/*
 * A controller view model that adds two ZigBee actions, joining a network and blinking lamps for
 * network setup. Both actions are lazily cached commands that call back into delegates supplied by
 * the owner and pass this instance. When a delegate is null, its command does nothing.
 */
using System;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    public class ZigBeeControllerViewModel : ControllerViewModel
    {
        /// <summary>
        /// This callback is supplied by whoever creates the item and receives the item itself, so
        /// the caller decides how the join is carried out.
        /// </summary>
        private readonly Func<ZigBeeControllerViewModel, Task> _joinNetworkAction;
        private readonly Func<ZigBeeControllerViewModel, Task> _blinkLamps;

        public ZigBeeControllerViewModel(
            IDevice device,
            IBluetoothService bluetoothService,
            IKnownControllersDataStore knownControllersDataStore,
            IUserService userService,
            Func<ControllerViewModel, Task> connectActionAsync,
            Func<ControllerViewModel, Task> disconnectActionAsync,
            Func<ZigBeeControllerViewModel, Task> joinNetworkAction,
            Func<ZigBeeControllerViewModel, Task> blinkLamps)
        :base(device, bluetoothService, knownControllersDataStore, userService, connectActionAsync, disconnectActionAsync)
        {
            _joinNetworkAction = joinNetworkAction;
            _blinkLamps = blinkLamps;
        }
        private ICommand _addThisControllerToNetwork;

        public ICommand AddThisControllerToNetworkCommand =>
            _addThisControllerToNetwork ?? (_addThisControllerToNetwork = new Command(AddControllerToNetwork));
        private async void AddControllerToNetwork()
        {
            // A null join action turns the command into a no-op instead of throwing.
            if (_joinNetworkAction != null)
            {
                await _joinNetworkAction(this);
            }
        }
        private ICommand _blinkingForNetworkCommand;

        public ICommand BlinkingForNetworkCommand =>
            _blinkingForNetworkCommand ?? (_blinkingForNetworkCommand = new Command(BlinkingForNetwork));

        private async void BlinkingForNetwork()
        {
            // A null blink delegate makes this command a no-op. Otherwise the owner's callback
            // runs with this controller.
            if (_blinkLamps != null)
            {
                await _blinkLamps(this);
            }
        }
    }
}
