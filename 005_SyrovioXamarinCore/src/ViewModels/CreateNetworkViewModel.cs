/*
 * Collects a name and description for a new network and asks the controller to create it. Once the
 * controller reports an identifier, it opens the view for adding controllers with that channel and
 * identifier. Name and Description read and write the Network object of the base class's
 * ActiveController directly. AddNewControllerAsync is guarded by IsBusy, so repeated taps do not
 * start overlapping creation attempts. Start expects a Parameter and cancels the view without one.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class CreateNetworkViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IParameterFactory _parameterFactory;

        /// <summary>
        /// Navigation parameter whose OnClose callback receives a Network.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Action<Network> OnClose { get; set; }
        }

        public CreateNetworkViewModel(IUserDialogs userDialogs, IParameterFactory parameterFactory)
        {
            _userDialogs = userDialogs;
            _parameterFactory = parameterFactory;
            Title = AppResources.CreateNetwork;
            // Prefills a default name on the active controller's network, so the name field starts
            // filled in.
            Network.Name = AppResources.MyNetwork;
        }

        private Parameter _parameter;
        private ICommand _addNewControllerCommand;
        private CreateNetwork _createNetwork;
        private JoiningState _joiningState;

        public Network Network => ActiveController.Network;

        public string Name
        {
            get
            {
                return Network.Name;
            }
            set
            {
                Network.Name = value;
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get
            {
                return Network.Description;
            }
            set
            {
                Network.Description = value;
                RaisePropertyChanged();
            }
        }

        public ICommand AddNewControllerCommand
        {
            // Created once and cached, unlike the prompt commands below, which build a new Command
            // on each read.
            get { return _addNewControllerCommand ?? (_addNewControllerCommand = new Command(AddNewControllerAsync)); }
        }

        private async void AddNewControllerAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // Only an exactly empty name is rejected, before anything is sent to the
                // controller.
                if (Name == string.Empty)
                {
                    await _userDialogs.AlertAsync(AppResources.MandatoryFieldsError);
                }
                else
                {
                    // A fresh parameter object is made for each attempt. The name and the
                    // open-for-connection flag are written with SetAsync, and the result is read
                    // back by polling.
                    _createNetwork = _parameterFactory.CreateCreateNetworkParameter();
                    _createNetwork.Name = Name;
                    _createNetwork.IsOpenForConnection = true;
                    await _createNetwork.SetAsync();
                    // Polls up to 10 times, one second apart, reading the values back each time,
                    // and stops as soon as Panid differs from 0xFFFF. If the tenth read (i = 9)
                    // still shows 0xFFFF, an error is shown and the method returns. Navigation
                    // therefore happens only after a matching read, at most about 10 seconds after
                    // SetAsync.
                    for (int i = 0; i < 10; i++)
                    {
                        await Task.Delay(1000);
                        await _createNetwork.GetAsync(true);
                        if (_createNetwork.Panid != 0xFFFF)
                        {
                            break;
                        }

                        if (i == 10 - 1)
                        {
                            await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorNotAnleToCreateNetwork, 2000);
                            // The finally block still clears IsBusy on this early return.
                            return;
                        }
                    }
                    await Task.Delay(500);
                    // The channel and Panid from the last read are handed to the next view, with
                    // Panid narrowed to ushort.
                    AddControllerToNetworkViewModel.Parameter parameter = new AddControllerToNetworkViewModel.Parameter(false)
                    {
                        ChannelId = _createNetwork.RfChannel,
                        PANID = (ushort)_createNetwork.Panid
                    };
                    ShowViewModel<AddControllerToNetworkViewModel>(parameter);
                }
            }
            catch (Exception e)
            {
                // Failures from the write, the polling or the navigation are reported to tracking
                // and shown to the user as a timed error dialog.
                Track.TrackError(e, GetType().Name, nameof(AddNewControllerAsync));
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheNetwork, 2000);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand ChangeNameCommand
        {
            get
            {
                return new Command(async () =>
                {
                    PromptConfig config = new PromptConfig
                    {
                        Text = Name,
                        Title = AppResources.Name,
                        CancelText = AppResources.Cancel,
                        InputType = InputType.Name,
                        OkText = AppResources.Ok,
                        Message = AppResources.AddNameMessage,
                        Placeholder = AppResources.NamePlaceHolder,
                    };
                    // The typed text replaces the name only when the prompt is confirmed;
                    // cancelling leaves it unchanged.
                    if (await _userDialogs.RequestInputAsync(config, 16))
                    {
                        Name = config.Text;
                    }
                });
            }
        }

        public ICommand ChangeDescriptionCommand
        {
            get
            {
                return new Command(async () =>
                {
                    PromptConfig config = new PromptConfig
                    {
                        Text = Description,
                        Title = AppResources.Description,
                        CancelText = AppResources.Cancel,
                        InputType = InputType.Default,
                        OkText = AppResources.Ok,
                        Message = AppResources.AddDescriptionMessage,
                        Placeholder = AppResources.DescriptionPlaceHolder,
                    };
                    // As with the name, only a confirmed prompt writes the description back to the
                    // network.
                    if (await _userDialogs.RequestInputAsync(config, 64))
                    {
                        Description = config.Text;
                    }
                });
            }
        }

        public bool IsModal => true;
        public override void Start()
        {
            base.Start();
            // A missing parameter, or one of another type, makes the as-cast yield null and closes
            // the view.
            _parameter = ClassParameter as Parameter;
            if (_parameter == null)
            {
                Cancel();
            }
        }
    }
}
