/*
 * Represents a discovered Bluetooth controller row that adds two actions to the base controller
 * view model: joining a lighting network and blinking lamps. Connect and disconnect delegates pass
 * to the base class. The join and blink delegates are kept here and run with this view model as
 * argument when their lazily created commands execute.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Contracts;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.ItemViewModels
{
    public class ZigBeeControllerViewModel : ControllerViewModel
    {
        private readonly Func<ZigBeeControllerViewModel, Task> _joinNetworkAction;
        /// <summary>
        /// Runs for the blink command with this view model passed in; a null delegate makes that
        /// command do nothing.
        /// </summary>
        private readonly Func<ZigBeeControllerViewModel, Task> _blickLamps;

        private ICommand _addThisControllerToNetwork;
        private ICommand _blinkingForNetworkCommand;

        public ZigBeeControllerViewModel(IDevice device, IBluetoothService bluetoothService,
            Func<ControllerViewModel, Task> connectActionAsync,
            Func<ControllerViewModel, Task> diconnectActionAsync,
            Func<ZigBeeControllerViewModel, Task> joinNetworkAction,
            Func<ZigBeeControllerViewModel, Task> blickLamps) : base(device, bluetoothService, connectActionAsync,
            diconnectActionAsync)
        {
            _joinNetworkAction = joinNetworkAction;
            _blickLamps = blickLamps;
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand AddThisControllerToNetworkCommand => _addThisControllerToNetwork ??
                                                             (_addThisControllerToNetwork =
                                                                 new Command(AddControllerToNetwork));

        /// <summary>
        /// Declared async void because a parameterless command action cannot return a task; the
        /// caller does not await the join.
        /// </summary>
        private async void AddControllerToNetwork()
        {
            if (_joinNetworkAction != null)
            {
                await _joinNetworkAction.Invoke(this);
            }
        }

        public ICommand BlinkingForNetworkCommand =>
            _blinkingForNetworkCommand ?? (_blinkingForNetworkCommand = new Command(BlinkingForNetwork));

        /// <summary>
        /// Follows the same pattern as the join action: the null check makes the command a no-op
        /// when no blink delegate was supplied.
        /// </summary>
        private async void BlinkingForNetwork()
        {
            if (_blickLamps != null)
            {
                await _blickLamps.Invoke(this);
            }
        }
    }
}
