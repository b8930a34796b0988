/*
 * Builds the list of error notification toggles for the current controller. A switch controller
 * gets an empty list. Any other type gets four DALI error entries, each wrapping one ErrorIndex
 * with its display text and sharing the injected error service, which stores whether the error is
 * muted. The list is built once in the constructor, so CurrentControllerInfo must already be
 * available at construction.
 */
using System;
using System.Collections.Generic;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ErrorsFilterListViewModel : ConnectionBaseViewModel
    {
        private readonly IControllerErrorService _controllerErrorService;

        public ErrorsFilterListViewModel(IControllerErrorService controllerErrorService)
        {
            _controllerErrorService = controllerErrorService;

            // The cast gives both branches of the conditional the common type IList of
            // NotificationFilterViewModel.
            ErrorsFilterList = CurrentControllerInfo.Type == ControllerType.Switch ? (IList<NotificationFilterViewModel>)new ObservableCollectionEx<NotificationFilterViewModel>()
                : CreateDaliDeviceErrorsFilterList();

            Title = AppResources.ErrorsFilterTitle;
        }

        public IList<NotificationFilterViewModel> ErrorsFilterList { get; }

        /// <summary>
        /// The order of these entries is the order in which they are displayed.
        /// </summary>
        private IList<NotificationFilterViewModel> CreateDaliDeviceErrorsFilterList()
        {
            return new ObservableCollectionEx<NotificationFilterViewModel>()
                {
                    CreateNotificationFilterViewModel(ErrorIndex.ErrorNoDaliDeviceDetected, AppResources.NoDaliDeviceDetected),
                    CreateNotificationFilterViewModel(ErrorIndex.DaliShortCut, AppResources.DaliShortCut),
                    CreateNotificationFilterViewModel(ErrorIndex.DisturbedDaliLine, AppResources.DisturbedDaliLine),
                    CreateNotificationFilterViewModel(ErrorIndex.DaliUartLampFailure, AppResources.DaliUartLampFailure),
                };
        }

        private NotificationFilterViewModel CreateNotificationFilterViewModel(ErrorIndex error, string name)
        {
            return new NotificationFilterViewModel(error, name, _controllerErrorService);
        }
    }
}
