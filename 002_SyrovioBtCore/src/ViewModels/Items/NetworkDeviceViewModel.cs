/*
 * A list item for one ZigBee controller in a network, backed directly by the ZigBeeController
 * model. The push-button and presence sync states are stored on that model, and their setters
 * write straight through to it. Two lazily cached commands each send the controller's sync
 * parameter and then advance one of the states to the next of four values. The matching text
 * property is then refreshed by hand, because the state setters only notify the state itself.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    public class NetworkDeviceViewModel : ListItemViewModel
    {
        private bool _isCurrentConnectedController;
        private ICommand _controllerPresenceStateCommand;
        private ICommand _controllerButtonStateCommand;

        public NetworkDeviceViewModel(ZigBeeController zigBeeController, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, bool isSelectingAllowed = true)
            : base(selectItemAction, clickItemAction)
        {
            ZigBeeController = zigBeeController;
            IsSelectingAllowed = isSelectingAllowed;
            // The icon comes from the controller type through the value converter, which is called
            // directly with null extra arguments.
            ItemIconSource = (string)new ControllerTypeToImageValueConverter().Convert(ZigBeeController.Type, null, null, null);
        }
        public override string Name => ZigBeeController.Name;
        public ZigBeeController ZigBeeController { get; }
        public bool IsCurrentConnectedController
        {
            get { return _isCurrentConnectedController; }
            set
            {
                _isCurrentConnectedController = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Reads and writes go straight to the shared ZigBeeController object, so other holders of
        /// that object see the change too.
        /// </summary>
        public SynchType ControllerButtonState
        {
            get { return ZigBeeController.PbSynchType; }
            set
            {
                ZigBeeController.PbSynchType = value;
                RaisePropertyChanged();
            }
        }
        public SynchType ControllerPresenceState
        {
            get { return ZigBeeController.PirSynchType; }
            set
            {
                ZigBeeController.PirSynchType = value;
                RaisePropertyChanged();
            }
        }
        public string ControllerPresenceStateText => GetLocalizationText(ControllerPresenceState);
        public string ControllerButtonStateText => GetLocalizationText(ControllerButtonState);
        /// <summary>
        /// Exactly four sync types are mapped to localized text. Any other value throws
        /// ArgumentOutOfRangeException, which would propagate from the text properties.
        /// </summary>
        private static string GetLocalizationText(SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch: return AppResources.NoSynch;
                case SynchType.FullySynched: return AppResources.FullySynced;
                case SynchType.OnlySend: return AppResources.ShareOnly;
                case SynchType.OnlyListen: return AppResources.ListenOnly;
            }
            throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
        }
        public ICommand ControllerPresenceStateCommand =>
            _controllerPresenceStateCommand ?? (_controllerPresenceStateCommand = new Command(async () =>
            {
                await ChangeControllerPresenceStateAsync();
            }));
        private async Task ChangeControllerPresenceStateAsync()
        {
            try
            {
                // The parameter is sent before the local state moves. If SetAsync throws, the
                // state is left unchanged and the exception is swallowed below.
                await((PcsParameter)ZigBeeController.ControllerSynchParam).SetAsync();
                // The state cycles through its four values by index, so index 3 wraps back to 0.
                ControllerPresenceState = (SynchType) (((int)ControllerPresenceState + 1) % 4);
                RaisePropertyChanged(nameof(ControllerPresenceStateText));
            }
            catch (Exception)
            {
                // ignored
            }
        }
        public ICommand ButtonStateCommand =>
            _controllerButtonStateCommand ?? (_controllerButtonStateCommand = new Command(async () =>
            {
                await ChangeControllerButtonStateAsync();
            }));
        private async Task ChangeControllerButtonStateAsync()
        {
            try
            {
                // This uses the same ControllerSynchParam as the presence command, and it too is
                // cast to PcsParameter, which must hold for this call to work.
                await((PcsParameter)ZigBeeController.ControllerSynchParam).SetAsync();
                // As with the presence state, the button state advances by index and wraps from 3
                // back to 0.
                ControllerButtonState = (SynchType) (((int)ControllerButtonState + 1) % 4);
                RaisePropertyChanged(nameof(ControllerButtonStateText));
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
