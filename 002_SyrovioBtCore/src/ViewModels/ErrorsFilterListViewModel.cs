/*
 * Builds the list of error-notification toggles shown on the errors filter page. The list is fixed
 * at construction from the current controller's type: a LuxEyeSwitch controller gets an empty
 * list, and any other type gets four DALI error entries. Each entry is a
 * NotificationFilterViewModel that shares the injected IControllerErrorService, so toggling an
 * entry reads and writes the mute state through that one service.
 */
namespace Syrovio.Bt.Core.ViewModels
{
	using Contracts;
	using ControllerCommunication;
	using ControllerCommunication.BleParameters.Errors;
	using Common;
	using Resources;
	using System.Collections.Generic;

	/// <summary>
	/// Errors filter list view model.
	/// </summary>
	public class ErrorsFilterListViewModel : ConnectionBaseViewModel
	{
		private readonly IControllerErrorService _controllerErrorService;

		/// <inheritdoc />
		/// <summary>
		/// Create a new instance of <see cref="T:Syrovio.Bt.Core.ViewModels.ErrorsFilterListViewModel" />.
		/// </summary>
		/// <param name="controllerErrorService">Controller errors service.</param>
		public ErrorsFilterListViewModel(IControllerErrorService controllerErrorService)
		{
			_controllerErrorService = controllerErrorService;

			// Both branches produce an ObservableCollectionEx; the cast only lets the empty
			// collection match the IList type of the other branch.
			ErrorsFilterList = CurrentControllerInfo.Type == ControllerTypes.LuxEyeSwitch
				? new ObservableCollectionEx<NotificationFilterViewModel>() as IList<NotificationFilterViewModel>
				: CreateDaliDeviceErrorsFilterList();

			Title = AppResources.ErrorsFilterTitle;
		}

		/// <summary>
		/// Gets the errors filter list.
		/// </summary>
		/// <value>The errors filter list.</value>
		public IList<NotificationFilterViewModel> ErrorsFilterList { get; }

		private IList<NotificationFilterViewModel> CreateDaliDeviceErrorsFilterList()
		{
			return new ObservableCollectionEx<NotificationFilterViewModel>
			{
				CreateNotificationFilterViewModel(ErrorIndex.ErrorNoDaliDeviceDetected, AppResources.NoDaliDeviceDetected),
				CreateNotificationFilterViewModel(ErrorIndex.DaliShortCut, AppResources.DaliShortCut),
				CreateNotificationFilterViewModel(ErrorIndex.DisturbedDaliLine, AppResources.DisturbedDaliLine),
				CreateNotificationFilterViewModel(ErrorIndex.DaliUartLampFailure, AppResources.DaliUartLampFailure),
			};
		}

		/// <summary>
		/// Every entry receives the same service instance held by this view model.
		/// </summary>
		private NotificationFilterViewModel CreateNotificationFilterViewModel(ErrorIndex error, string name)
		{
			return new NotificationFilterViewModel(error, name, _controllerErrorService);
		}
	}
}
