namespace Syrovio.Bt.Core.ViewModels
{
	using System;
	using Contracts;
	using ControllerCommunication.BleParameters.Errors;
	using Common;
	using Helpers;


	/// <summary>
	/// Notification filter view model.
	/// </summary>
	public class NotificationFilterViewModel : ListItemViewModel
	{
		private readonly IControllerErrorService _controllerErrorService;

		/// <inheritdoc />
		/// <param name="error">Error.</param>
		/// <param name="name">Name.</param>
		/// <param name="controllerErrorService">Controller errors service.</param>
		public NotificationFilterViewModel(ErrorIndex error, string name, IControllerErrorService controllerErrorService) : base(null)
		{
			Name = name;
			Error = error;
			_controllerErrorService = controllerErrorService;
		}

		/// <summary>
		/// Gets or sets whether the notification for the error is enabled.
		/// </summary>
		/// <value>True if the error is not muted.</value>
		public bool IsEnabled
		{
			get
			{
				return !_controllerErrorService.IsErrorMuted(Error);
			}

			set
			{
				try
				{
					var mute = !value;
					if (_controllerErrorService.IsErrorMuted(Error) != mute)
					{
						MuteAndNotifyAsync(mute);
					}
				}
				catch (Exception e)
				{
					Track.TrackWarning(e, nameof(NotificationFilterViewModel), nameof(_controllerErrorService.MuteErrorAsync));
				}
			}
		}

		/// <summary>
		/// Gets the error.
		/// </summary>
		/// <value>The error.</value>
		public ErrorIndex Error { get; }

		private async void MuteAndNotifyAsync(bool mute)
		{
			try
			{
				await _controllerErrorService.MuteErrorAsync(Error, mute);
				RaisePropertyChanged(nameof(IsEnabled));
			}
			catch (Exception e)
			{
				Track.TrackWarning(e, nameof(NotificationFilterViewModel), nameof(_controllerErrorService.MuteErrorAsync));
			}
		}
	}
}
