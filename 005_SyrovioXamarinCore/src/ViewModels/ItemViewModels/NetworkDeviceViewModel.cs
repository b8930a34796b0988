/*
 * Presents one controller of a wireless lighting network as a list row whose two sharing modes,
 * for the presence sensor and for the push button, read and write straight through to the wrapped
 * controller object. Each mode has a command that first writes the controller's synch parameter
 * and then advances the mode to the next of four values. It also raises the matching localized
 * text property so bound labels refresh. A flag marks the row of the controller currently
 * connected, and selecting can be turned off per row through the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.Common.Contracts;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.Resources;


namespace Syrovio.Xamarin.Core.ViewModels.ItemViewModels
{
    public class NetworkDeviceViewModel : ListItemViewModel
    {
        private bool _isCurrentConnectedController;
        private ICommand _controllerPresenceStateCommand;
        private ICommand _controllerButtonStateCommand;

        public NetworkDeviceViewModel(ZigBeeController zigBeeController, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction,
            bool isSelectingAllowed = true) : base(selectItemAction, clickItemAction)
        {
            this.ZigBeeController = zigBeeController;
            IsSelectingAllowed = isSelectingAllowed;
            // The icon is chosen once from the controller type, so it does not follow later type
            // changes.
            ItemIconSource = (string)new ControllerTypeToImageValueConverter().Convert(ZigBeeController.Type, null, null, null);
        }

        public override string Name => ZigBeeController.Name;

        public ZigBeeController ZigBeeController { get; }

        /// <summary>
        /// Set from outside; raises change notification so the view can mark the connected
        /// controller.
        /// </summary>
        public bool IsCurrentConnectedController
        {
            get { return _isCurrentConnectedController; }
            set
            {
                _isCurrentConnectedController = value;
                RaisePropertyChanged(nameof(IsCurrentConnectedController));
            }
        }

        /// <summary>
        /// Has no backing field; the value lives on the controller object, so other holders of the
        /// same controller see the change.
        /// </summary>
        public SynchType ControllerButtonState
        {
            get { return ZigBeeController.PbSynchType; }
            set
            {
                ZigBeeController.PbSynchType = value;
                RaisePropertyChanged(nameof(ControllerButtonState));
            }
        }

        public SynchType ControllerPresenceState
        {
            get { return ZigBeeController.PirSynchType; }
            set
            {
                ZigBeeController.PirSynchType = value;
                RaisePropertyChanged(nameof(ControllerPresenceState));
            }
        }

        public string ControllerPresenceStateText => GetLocalizationText(ControllerPresenceState);

        public string ControllerButtonStateText => GetLocalizationText(ControllerButtonState);

        /// <summary>
        /// Created lazily on first read and then reused, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand ControllerPresenceStateCommand => _controllerPresenceStateCommand ?? (_controllerPresenceStateCommand = new Command(async () => { await ChangeControllerPresenceStateAsync(); }));

        private async Task ChangeControllerPresenceStateAsync()
        {
            try
            {
                // Writing the synch parameter
                await ZigBeeController.ControllerSynchParam.SetAsync();

                // Toggling the state
                ControllerPresenceState = (SynchType)(((int)ControllerPresenceState + 1) % 4);

                // The text property is computed, so it needs its own notification after the mode
                // changes.
                RaisePropertyChanged(nameof(ControllerPresenceStateText));
            }
            catch (Exception)
            {
            }
        }

        public ICommand ButtonStateCommand => _controllerButtonStateCommand ?? (_controllerButtonStateCommand = new Command(async () => { await ChangeControllerButtonStateAsync(); }));

        private async Task ChangeControllerButtonStateAsync()
        {
            try
            {
                // Writing the synch parameter
                await ZigBeeController.ControllerSynchParam.SetAsync();

                // Toggling the state
                ControllerButtonState = (SynchType)(((int)ControllerButtonState + 1) % 4);

                RaisePropertyChanged(nameof(ControllerButtonStateText));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps each of the four modes to a resource string; any other enum value throws rather
        /// than showing a blank label.
        /// </summary>
        private static string GetLocalizationText(SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    return AppResources.NoSynch;
                case SynchType.FullySynched:
                    return AppResources.FullySynced;
                case SynchType.OnlySend:
                    return AppResources.ShareOnly;
                case SynchType.OnlyListen:
                    return AppResources.ListenOnly;
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }
        }
    }
}
