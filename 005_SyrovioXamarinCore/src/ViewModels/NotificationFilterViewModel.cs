/*
 * A toggle for one controller error, with IsEnabled as the inverse of the muted flag kept by the
 * shared error service. Setting it writes the new mute state asynchronously, then raises IsEnabled
 * so the view reads the service's state back.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class NotificationFilterViewModel : ListItemViewModel
    {
        private readonly IControllerErrorService _controllerErrorService;
        /// <summary>
        /// base(null) passes no selection action to the base item.
        /// </summary>
        public NotificationFilterViewModel(ErrorIndex error, string name, IControllerErrorService controllerErrorService) : base(null)
        {
            Name = name;
            Error = error;
            _controllerErrorService = controllerErrorService;
        }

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
                    // show holds the wanted muted state: value false, on an error that is not
                    // muted, gives show true, so MuteErrorAsync(Error, true) runs. A value that
                    // already matches writes nothing.
                    bool show = !value;
                    if (_controllerErrorService.IsErrorMuted(Error) != show)
                    {
                        MuteErrorAndNotify(show);
                    }
                }
                catch (Exception exception)
                {
                    Track.TrackWarning(exception, nameof(NotificationFilterViewModel), nameof(_controllerErrorService.MuteErrorAsync));
                }
            }
        }

        /// <summary>
        /// async void, so the setter returns before the write completes. The property change is
        /// raised even after a failed write, so the toggle shows whatever the service reports.
        /// </summary>
        private async void MuteErrorAndNotify(bool show)
        {
            try
            {
                await _controllerErrorService.MuteErrorAsync(Error, show);
            }
            catch (Exception exception)
            {
                Track.TrackWarning(exception, nameof(NotificationFilterViewModel), nameof(_controllerErrorService.MuteErrorAsync));
            }
            RaisePropertyChanged(nameof(IsEnabled));
        }

        public ErrorIndex Error { get; }
    }
}
