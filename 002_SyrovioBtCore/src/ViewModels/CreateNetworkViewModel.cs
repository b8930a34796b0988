/*
 * Creates a new wireless network on the active controller and then hands off to
 * AddControllerToNetworkViewModel. Name and Description read and write the active controller's
 * Network object directly, and ChangeNameCommand and ChangeDescriptionCommand edit them through
 * prompts. AddNewControllerCommand sends a CreateNetwork parameter with the chosen name. It then
 * polls the controller until it reports a PAN ID other than 0xFFFF, and passes that PAN ID and the
 * RF channel to the next page. Start needs a Parameter as ClassParameter, or the page is
 * cancelled.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
	public class CreateNetworkViewModel : ConnectionBaseViewModel
	{
		private readonly IParameterFactory _parameterFactory;
		private Parameter _parameter;
		private ICommand _addNewControllerCommand;
		private CreateNetwork _createNetwork;
		private JoiningState _joiningState;

		public CreateNetworkViewModel(IParameterFactory parameterFactory)
		{
			_parameterFactory = parameterFactory;
			Title = AppResources.CreateNetwork;

			// Seeds the default network name on the shared controller Network object, so Name
			// already has a value when the page binds it.
			Network.Name = AppResources.MyNetwork;
		}

		public ControllerCommunication.Controller.Network Network => ActiveController.Network;

		public string Name
		{
			get { return Network.Name; }
			set
			{
				Network.Name = value;
				RaisePropertyChanged();
			}
		}

		public string Description
		{
			get { return Network.Description; }
			set
			{
				Network.Description = value;
				RaisePropertyChanged();
			}
		}

		public ICommand AddNewControllerCommand
		{
			// The command is created once and cached, unlike the prompt commands below, which
			// build a new Command on every get.
			get { return _addNewControllerCommand ?? (_addNewControllerCommand = new Command(AddNewControllerAsync)); }
		}

		private async void AddNewControllerAsync()
		{
			try
			{
				// A call made while IsBusy is set returns without sending another create request.
				if (IsBusy)
				{
					return;
				}

				IsBusy = true;

				if (Name == string.Empty)
				{
					await UserDialogs.AlertAsync(AppResources.MandatoryFieldsError);
					return;
				}

				_createNetwork = _parameterFactory.CreateCreateNetworkParameter();
				_createNetwork.Name = Name;
				_createNetwork.IsOpenForConnection = true;

				await _createNetwork.SetAsync();

				// Polls up to 10 times, one second apart, so the controller gets about ten seconds
				// plus read time to report a PAN ID. The success check comes before the last-try
				// check, so a valid value on the tenth read still goes on; only a tenth read of
				// 0xFFFF shows the error.
				const int maxNumberOfTries = 10;
				for (var i = 0; i < maxNumberOfTries; ++i)
				{
					// Give the controller time to create a network
					await Task.Delay(1000);

					// get the PANID created by the controller
					await _createNetwork.GetAsync(true);

					if (_createNetwork.Panid != 0xFFFF)
					{
						break;
					}

					// Error with creating the network
					if (i == maxNumberOfTries - 1)
					{
						await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorNotAnleToCreateNetwork);
						return;
					}
				}

				// delay for some more than creating the network
				await Task.Delay(500);

				// open dialog for adding controller
				var parameters = new AddControllerToNetworkViewModel.Parameter(false)
				{
					// get channel id created by the controller and assign it
					ChannelId = _createNetwork.RfChannel,

					// get pan id created by the controller and assign it
					PANID = (ushort) _createNetwork.Panid
				};

				// This is reached only after Panid differs from 0xFFFF. It is cast to ushort for
				// the PANID field and sent with RfChannel to the add-controller page.
				await ShowViewModel<AddControllerToNetworkViewModel>(parameters);
			}
			catch (Exception e)
			{
				Track.TrackError(e, GetType().Name, nameof(AddNewControllerAsync));

				await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheNetwork);
			}
			finally
			{
				// Runs on every exit path, including the early returns, the creation error and
				// exceptions, so the command can run again.
				IsBusy = false;
			}
		}

		public ICommand ChangeNameCommand
		{
			get
			{
				return new Command(async () =>
				{
					var config = new PromptConfig
					{
						Text = Name,
						Title = AppResources.Name,
						CancelText = AppResources.Cancel,
						InputType = InputType.Name,
						OkText = AppResources.Ok,
						Message = AppResources.AddNameMessage,
						Placeholder = AppResources.NamePlaceHolder
					};

					// A confirmed prompt writes through the Name setter to Network.Name and raises
					// change notification; a cancelled one leaves Name unchanged.
					var isOk = await InputUtils.RequestInputAsync(UserDialogs, config, 16);
					if (isOk)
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
					var config = new PromptConfig
					{
						Text = Description,
						Title = AppResources.Description,
						CancelText = AppResources.Cancel,
						InputType = InputType.Default,
						OkText = AppResources.Ok,
						Message = AppResources.AddDescriptionMessage,
						Placeholder = AppResources.DescriptionPlaceHolder
					};

					var isOk = await InputUtils.RequestInputAsync(UserDialogs, config, 64);
					if (isOk)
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

			// A ClassParameter that is missing or is not a Parameter cancels the page.
			_parameter = ClassParameter as Parameter;

			if (_parameter == null)
			{
				Cancel();
			}
		}

		public class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{
				
			}
			public Action<ControllerCommunication.Controller.Network> OnClose { get; set; }
		}
	}
}
