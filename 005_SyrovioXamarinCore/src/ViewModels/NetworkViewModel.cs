/*
 * Shows one network's controllers and lets the user rename the network or change its description.
 * Start reads the navigation Parameter, then FillNetworkDetails rebuilds Controllers from
 * Parameter.Network.Controllers, wrapping each controller in a NetworkDeviceViewModel wired to
 * this class's select and click callbacks. NetworkName and NetworkDescription read straight from
 * the Network and write through its NameParam and DescriptionParam. The edit commands open a
 * prompt via IUserDialogs, cut the entered text to a length limit and assign it to those
 * properties, while the help command toggles a visibility flag.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Application.Core;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Models.Report;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.Common.CommandHandling;
using Syrovio.Xamarin.Core.ViewModels.Common.Commands;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;

    public class NetworkViewModel : ConnectionBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Used both for the rename and description prompts and for showing errors from loading a
        /// controller's peripherals.
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Created by FillNetworkDetails on its first run and reused afterwards, so bindings on the
        /// existing instance see Clear and Add rather than a replaced collection.
        /// </summary>
        private ObservableCollection<NetworkDeviceViewModel> _controllers;
        private NetworkDeviceViewModel _selectedController;
        private bool _isVisibleHelpDescription;
        private ICommand _showHelpCommand;
        private ICommand _createNewNetworkCommand;

        private ICommand _editNetworkNameCommand;
        private ICommand _editNetworkDescriptionCommand;

        #endregion

        #region Constructor
        public NetworkViewModel(
                                    IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;

            Title = AppResources.Network;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing until Start has set Parameters; on a repeat call the same collection is
        /// cleared and refilled, so the list never keeps entries from an earlier fill.
        /// </summary>
        private void FillNetworkDetails()
        {
            if (Parameters != null)
            {
                if (Controllers == null)
                {
                    Controllers = new ObservableCollectionEx<NetworkDeviceViewModel>();
                }
                else
                {
                    Controllers.Clear();
                }

                if (Parameters != null)
                {
                    // Each wrapper gets SelectZigbeeControllerAction and
                    // ClickZigbeeControllerAction as its callbacks; this loop requires
                    // Parameters.Network to be set.
                    foreach (ZigBeeController controller in Parameters.Network.Controllers)
                    {
                        Controllers.Add(new NetworkDeviceViewModel(controller, SelectZigbeeControllerAction, ClickZigbeeControllerAction, true));
                    }
                }

                // Reorders the filled list using each entry's IsCurrentConnectedController flag as
                // the key, after every controller has been added.
                Utils.Utils.Sort(Controllers, x => x.IsCurrentConnectedController, true);
            }
        }

        /// <summary>
        /// Runs as async void from an item callback, so this try/catch is where a failure from
        /// LoadPeripheralsAsync is handled, shown as an alert instead of escaping. The cast holds
        /// for every entry FillNetworkDetails adds, since each is a NetworkDeviceViewModel.
        /// </summary>
        private async void ClickZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
            try
            {
                await ((NetworkDeviceViewModel)listItemViewModel).ZigBeeController.LoadPeripheralsAsync(false);
            }
            catch (Exception ex)
            {
                _userDialogs.Alert(ex.Message);
            }
        }

        private void SelectZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// True once the list holds at least one controller; it reads Controllers.Count, so it
        /// relies on FillNetworkDetails having created the collection.
        /// </summary>
        public bool IsInNetwork
        {
            get
            {
                return Controllers.Count > 0;
            }
        }

        /// <summary>
        /// Reads through to Network.Name, so the value shown is whatever the network object holds;
        /// the setter ignores an unchanged value, otherwise pushes the text via NameParam.SetAsync
        /// and raises a change so bindings re-read it.
        /// </summary>
        public string NetworkName
        {
            get { return Parameters?.Network?.Name; }
            set
            {
                if (value != Parameters?.Network?.Name)
                {
                    if (IsNetworkNameValid(value))
                    {
                        Parameters?.Network?.NameParam.SetAsync(value);
                    }

                    RaisePropertyChanged(() => NetworkName);
                }
            }
        }

        /// <summary>
        /// Returns true for every input, so both the name and the description setter always pass
        /// their text on.
        /// </summary>
        private bool IsNetworkNameValid(string value)
        {
            return true;
        }

        /// <summary>
        /// Same pattern as NetworkName, but reading Description and writing through
        /// DescriptionParam.
        /// </summary>
        public string NetworkDescription
        {
            get { return Parameters?.Network?.Description; }
            set
            {
                if (value != Parameters?.Network?.Description)
                {
                    if (IsNetworkNameValid(value))
                    {
                        Parameters?.Network?.DescriptionParam.SetAsync(value);
                    }

                    RaisePropertyChanged(() => NetworkDescription);
                }
            }
        }

        public ObservableCollection<NetworkDeviceViewModel> Controllers
        {
            get { return _controllers; }
            set
            {
                _controllers = value;
                RaisePropertyChanged(() => Controllers);
            }
        }

        /// <summary>
        /// Null is ignored, so the selection can move to another item but not be cleared; the
        /// previous item is unmarked before the new one is marked, so through this setter only one
        /// item carries the selected mark.
        /// </summary>
        public NetworkDeviceViewModel SelectedController
        {
            get { return _selectedController; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (_selectedController != null)
                {
                    _selectedController.SetSelected(false);
                }

                _selectedController = value;

                if (_selectedController != null)
                {
                    _selectedController.SetSelected(true);
                }

                RaisePropertyChanged(() => SelectedController);
            }
        }

        public bool IsVisibleHelpDescription
        {
            get { return _isVisibleHelpDescription; }
            set
            {
                _isVisibleHelpDescription = value;
                RaisePropertyChanged(() => IsVisibleHelpDescription);
            }
        }

        /// <summary>
        /// Created on first access and cached, as are the other commands here, so every binding
        /// gets the same Command instance.
        /// </summary>
        public ICommand ShowHelpCommand
        {
            get { return _showHelpCommand ?? (_showHelpCommand = new Command(ShowHelp)); }
        }

        /// <summary>
        /// Each execution flips the flag, so the help text alternates between shown and hidden.
        /// </summary>
        private void ShowHelp()
        {
            IsVisibleHelpDescription = !IsVisibleHelpDescription;
        }

        /// <summary>
		/// Gets the create new network command.
		/// </summary>
		/// <value>The create new network command.</value>
		public ICommand CreateNewNetworkCommand
        {
            get { return _createNewNetworkCommand ?? (_createNewNetworkCommand = new Command(CreateNewNetwork)); }
        }

        /// <summary>
        /// Opens CreateNetworkViewModel with isModal false, handing it OnCloseCreateNetworkView as
        /// its OnClose callback.
        /// </summary>
        private void CreateNewNetwork()
        {
            var parameter = new CreateNetworkViewModel.Parameter(false) { OnClose = OnCloseCreateNetworkView };
            ShowViewModel<CreateNetworkViewModel>(parameter);
        }

        private void OnCloseCreateNetworkView(Syrovio.Xamarin.Core.ControllerCommunication.Controller.Network network)
        {
         
        }
        #endregion

        public enum DeviceNetworkState
        {
            FullySync,
            ListenOnly,
            ShareOnly
        }

        /// <summary>
        /// Navigation payload read by Start; Network supplies the name, description and controller
        /// list this view model shows.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
            }

            public Syrovio.Xamarin.Core.ControllerCommunication.Controller.Network Network { get; set; }
        }

        public ICommand EditNetworkNameCommand
        {
            // The lambda awaits the edit, so its bool result is discarded and only the change to
            // NetworkName matters.
            get { return _editNetworkNameCommand ?? (_editNetworkNameCommand = new Command(async () => await OnEditNetworkNameAsync())); }
        }

        /// <summary>
        /// Pre-fills the prompt with the current name. Cancel, or OK with empty text, leaves the
        /// name unchanged and returns false. Longer text is cut to 16 characters: a 20-character
        /// entry keeps characters 0 to 15. The extra change notification refreshes bindings even
        /// when the setter skipped an unchanged value.
        /// </summary>
        protected virtual async Task<bool> OnEditNetworkNameAsync()
        {
            var promptConfig = new PromptConfig
            {
                Text = NetworkName,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder
            };

            var result = await _userDialogs.PromptAsync(promptConfig);

            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                var temp = result.Text;
                if (temp.Length > 16)
                {
                    temp = result.Text.Substring(0, 16);
                }

                NetworkName = temp;
                RaisePropertyChanged(() => NetworkName);

                return true;
            }

            return false;
        }

		/// <summary>
		/// Set by Start from ClassParameter; null when the view model was opened without a
		/// NetworkViewModel.Parameter, in which case name and description read as null.
		/// </summary>
		public NetworkViewModel.Parameter Parameters { get; set; }

		public ICommand EditNetworkDescriptionCommand
        {
            get
            {
                return _editNetworkDescriptionCommand ?? (
                           _editNetworkDescriptionCommand = new Command(async () => await OnEditNetworkDescriptionAsync()));
            }
        }


		/// <summary>
		/// Order matters: Parameters must be assigned before FillNetworkDetails, which fills
		/// nothing while it is null.
		/// </summary>
		public override void Start()
		{
			base.Start();

			Parameters = ClassParameter as NetworkViewModel.Parameter;


			FillNetworkDetails();
		}

        /// <summary>
        /// Same flow as OnEditNetworkNameAsync with a 64-character limit: a 100-character entry is
        /// stored as its first 64 characters.
        /// </summary>
        protected virtual async Task<bool> OnEditNetworkDescriptionAsync()
        {
            var promptConfig = new PromptConfig
            {
                Text = NetworkDescription,
                Title = AppResources.Description,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddDescriptionMessage,
                Placeholder = AppResources.DescriptionPlaceHolder
            };

            var result = await _userDialogs.PromptAsync(promptConfig);
            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                var temp = result.Text;

                if (temp.Length > 64)
                {
                    temp = result.Text.Substring(0, 64);
                }

                NetworkDescription = temp;
                RaisePropertyChanged(() => NetworkDescription);

                return true;
            }

            return false;
        }
    }
}
