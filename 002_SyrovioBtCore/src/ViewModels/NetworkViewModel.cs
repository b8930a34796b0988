/*
 * Shows a network passed in through Parameter: its controllers as list items, plus its name and
 * description, which can be edited through prompts. Start reads the Parameter from ClassParameter
 * and fills the list. Each controller of the Network is wrapped in a NetworkDeviceViewModel and
 * ordered by whether it is the currently connected one. Edited text is cut to 16 characters for
 * the name and 64 for the description, and is written through the network's NameParam or
 * DescriptionParam without awaiting the write. Tapping a controller loads its peripherals, and a
 * failure is shown as an alert with the exception message.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Items;
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Xamarin.Forms;
using NetworkDeviceViewModel = Syrovio.Bt.Core.ViewModels.Items.NetworkDeviceViewModel;

namespace Syrovio.Bt.Core.ViewModels
{
    public class NetworkViewModel : ConnectionBaseViewModel
    {
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Network Network { get; set; }
        }

        public enum DeviceNetworkState
        {
            FullySync,
            ListenOnly,
            ShareOnly
        }

        #region vars

        private ObservableCollection<NetworkDeviceViewModel> _controllers;

        private NetworkDeviceViewModel _selectedController;

        #endregion

        public NetworkViewModel()
        {
            Title = AppResources.Network;
        }



        /// <summary>
        /// Does nothing without Parameters. An existing collection is cleared and reused, so the
        /// bound view keeps the same instance; only the first call assigns a new one, through the
        /// setter, which raises PropertyChanged.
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

                #region  Controllers

                if (Parameters != null)
                {
                    foreach (ZigBeeController zigBeeController in Parameters.Network.Controllers)
                    {

                        Controllers.Add(new NetworkDeviceViewModel(zigBeeController,
                            SelectZigbeeControllerAction,
                            ClickZigbeeControllerAction));
                    }
                }
                // Orders the items by IsCurrentConnectedController; the true flag is passed on to
                // the Sort extension.
                Controllers.Sort(x => x.IsCurrentConnectedController, true);

                #endregion
            }
        }

        /// <summary>
        /// Runs as async void, so a failure to load peripherals is caught here and shown as an
        /// alert with the exception message.
        /// </summary>
        private async void ClickZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
            try
            {
                await ((NetworkDeviceViewModel)listItemViewModel).ZigBeeController.LoadPeripheralsAsync();
            }
            catch (Exception ex)
            {
                UserDialogs.Alert(ex.Message);
            }
        }

        private void SelectZigbeeControllerAction(ListItemViewModel listItemViewModel)
        {
        }

        #region Properties

        public bool IsInNetwork
        {
            // True when at least one controller item exists; it reads Controllers, which is only
            // created once Parameters is set.
            get { return Controllers.Count > 0; }
        }

        public string NetworkName
        {
            get => Parameters?.Network?.Name;
            set
            {
                if (value != Parameters?.Network?.Name)
                {
                    if (IsNetworkNameValid(value))
                    {
                        // The write through NameParam is started but not awaited; the getter keeps
                        // reading Network.Name.
                        Parameters?.Network?.NameParam.SetAsync(value);
                    }

                    // PropertyChanged is raised even if validation rejects the value, so bindings
                    // read the stored name again.
                    RaisePropertyChanged();
                }
            }
        }

        private bool IsNetworkNameValid(string value)
        {
            // Always returns true, so every name and description is passed on; the description
            // setter uses this check too.
            return true;
        }

        public string NetworkDescription
        {
            get => Parameters?.Network?.Description;
            set
            {
                if (value != Parameters?.Network?.Description)
                {
                    if (IsNetworkNameValid(value))
                    {
                        Parameters?.Network?.DescriptionParam.SetAsync(value);
                    }

                    RaisePropertyChanged();
                }
            }
        }

        public ObservableCollection<NetworkDeviceViewModel> Controllers
        {
            get => _controllers;
            set
            {
                _controllers = value;
                RaisePropertyChanged();
            }
        }

        public NetworkDeviceViewModel SelectedController
        {
            get => _selectedController;
            set
            {
                // A null value is ignored, so a binding cannot clear the selection. The previous
                // item is marked unselected before the new one is marked.
                if (value == null)
                {
                    return;
                }

                _selectedController?.SetSelected(false);
                _selectedController = value;
                _selectedController?.SetSelected();
                RaisePropertyChanged();
            }
        }

        private bool _isVisibleHelpDescription;
        public bool IsVisibleHelpDescription
        {
            get { return _isVisibleHelpDescription; }
            set
            {
                _isVisibleHelpDescription = value;
                RaisePropertyChanged();
            }
        }


        private ICommand _showHelpCommand;
        /// <summary>
        /// The command is created on first access and cached; each call flips the help text's
        /// visibility.
        /// </summary>
        public ICommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new Command(ShowHelp));
        private void ShowHelp()
        {
            IsVisibleHelpDescription = !IsVisibleHelpDescription;
        }

        private ICommand _createNewNetworkCommand;
        public ICommand CreateNewNetworkCommand => _createNewNetworkCommand ?? (_createNewNetworkCommand = new Command(CreateNewNetwork));
        private void CreateNewNetwork()
        {
            // Opens the network creation view as non-modal, with OnCloseCreateNetworkView as its
            // close callback.
            CreateNetworkViewModel.Parameter parameter = new CreateNetworkViewModel.Parameter(isModal: false)
            {
                OnClose = OnCloseCreateNetworkView,
               
            };

            ShowViewModel<CreateNetworkViewModel>(parameter);
        }

        private void OnCloseCreateNetworkView(Network network)
        {
        }

        private ICommand _editNetworkNameCommand;
        public ICommand EditNetworkNameCommand => _editNetworkNameCommand ?? (_editNetworkNameCommand = new Command(async () => { await OnEditNetworkNameAsync(); }));

        protected virtual async Task<bool> OnEditNetworkNameAsync()
        {
            // The prompt is filled in with the current name.
            PromptConfig promptConfig = new PromptConfig()
            {

                Text = NetworkName,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder
            };

            PromptResult result = await UserDialogs.PromptAsync(promptConfig);

            // Cancel or empty text returns false and leaves the name as it is.
            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                string subStr = result.Text;
                // Longer input is cut to its first 16 characters; a 20-character name keeps
                // characters 0–15.
                if (subStr.Length > 16)
                {
                    subStr = result.Text.Substring(0, 16);
                }
                NetworkName = subStr;
                // The setter has already raised this event; it is raised again after the write has
                // been started.
                await RaisePropertyChanged(() => NetworkName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set in Start from ClassParameter; it is null if the caller passed another type.
        /// </summary>
        public Parameter Parameters { get; set; }

        private ICommand _editNetworkDescriptionCommand;
        public ICommand EditNetworkDescriptionCommand => _editNetworkDescriptionCommand ?? (_editNetworkDescriptionCommand = new Command(async () => { await OnEditNetworkDescriptionAsync(); }));

        #endregion

        public override void Start()
        {
            base.Start();

            Parameters = ClassParameter as Parameter;

            FillNetworkDetails();
        }

        protected virtual async Task<bool> OnEditNetworkDescriptionAsync()
        {
            PromptConfig promptConfig = new PromptConfig()
            {
                Text = NetworkDescription,
                Title = AppResources.Description,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddDescriptionMessage,
                Placeholder = AppResources.DescriptionPlaceHolder
            };

            PromptResult result = await UserDialogs.PromptAsync(promptConfig);

            // Cancel or empty text returns false without changing anything.
            if (result.Ok && !string.IsNullOrEmpty(result.Text))
            {
                string subStr = result.Text;
                // The description limit is 64: a 70-character entry keeps its first 64 characters.
                if (subStr.Length > 64)
                {
                    subStr = result.Text.Substring(0, 64);
                }
                NetworkDescription = subStr;
                await RaisePropertyChanged(() => NetworkDescription);
                return true;
            }

            return false;
        }
    }
}
