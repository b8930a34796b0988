/*
 * Keeps a list of controller errors that are currently present and not muted, and announces each
 * change through Prism events. The list is rebuilt when the active controller goes online or into
 * demo mode, and cleared when it goes offline. Each error notification from the controller
 * re-reads the error byte and reconciles the list. Muting or unmuting changes a bit in the
 * controller's mute flags, updates the list, then writes the flags back. An ErrorIndex value, cast
 * to byte, is the bit position checked in both the error byte and the mute flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Prism.Events;

namespace Syrovio.Bt.Core.Services
{
    public class ControllerErrorService : IControllerErrorService
    {
        private readonly IBleControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserDialogs _userDialogs;

        public ControllerErrorService(IBleControllerManager controllerManager, IEventAggregator eventAggregator, IUserDialogs userDialogs)
        {
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            _userDialogs = userDialogs;
            // Starts empty and changes only through AddError and RemoveError, so every change to
            // it is matched by a published event.
            Errors = new List<ErrorIndex>();

            // Subscribing in the constructor means the service reacts to connection changes from
            // the moment it is created.
            eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(ActiveControllerConnectionStateChanged);
            // The event payload is ignored: every notification triggers a full reconciliation
            // against the controller rather than handling a single error.
            eventAggregator.GetEvent<ControllerErrorOccurredEvent>().Subscribe(_ => OnDeviceErrorOccurred());
        }

        private async void ActiveControllerConnectionStateChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case ControllerState.Offline:
                    // Iterates over a copy because RemoveError removes items from Errors, and
                    // changing a List<T> while enumerating it throws InvalidOperationException.
                    foreach (var error in Errors.ToArray())
                    {
                        RemoveError(error);   
                    }
                    break;
                // Online and Demo both reload errors and mute flags from the controller; any other
                // state leaves the list unchanged.
                case ControllerState.Online:
                case ControllerState.Demo:
                    await LoadErrors();
                    break;
                default:
                    break;
            }
        }

        public List<ErrorIndex> Errors { get; }

        public async Task MuteErrorAsync(ErrorIndex error, bool state)
        {
            try
            {
                // Muting drops the error from the list at once, while unmuting re-adds it only if
                // the controller's last read error byte still has its bit set.
                if (state)
                {
                    MuteError(error);
                    if (Errors.Contains(error))
                    {
                        RemoveError(error);
                    }
                }
                else
                {
                    UnMuteError(error);
                    if (IsErrorPresent(error))
                    {
                        AddError(error);
                    }
                }
                // The local flag change is sent to the controller only after the list has been
                // updated; a failed write reaches the catch block, but the list change is kept.
                if (_controllerManager.ActiveController != null)
                {
                    await _controllerManager.ActiveController.ErrorMuteFlags.SetAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(MuteErrorAsync), e);
                await _userDialogs.ShowErrorDialogAsync(state
                    ? AppResources.ErrorDuringMuteingTheError
                    : AppResources.ErrorDuringUnmuteingTheError);
            }
        }

        public bool IsErrorMuted(ErrorIndex error)
        {
            return _controllerManager.ActiveController.ErrorMuteFlags.Value.IsBitSet((byte)error);
        }

        public bool IsErrorPresent(ErrorIndex error)
        {
            return _controllerManager.ActiveController.LiveData.ControllerErrors.IsBitSet((byte)error);
        }

        private void OnDeviceErrorOccurred()
        {
            ErrorUpdate();
        }

        private async Task ShowErrorMessage()
        {
            if (Errors.Contains(ErrorIndex.DaliShortCut))
            {
                await _userDialogs.AlertAsync(AppResources.DaliShortCutDescription, AppResources.DaliShortCut);
            }
            else if (Errors.Contains(ErrorIndex.ErrorNoDaliDeviceDetected))
            {
                await _userDialogs.AlertAsync(AppResources.ErrorNoDaliDeviceDetectedDescription, AppResources.ErrorNoDaliDeviceDetected);
            }
        }

        /// <summary>
        /// The Contains check prevents duplicates and makes sure ErrorOccurredEvent fires only once
        /// per error while it stays in the list.
        /// </summary>
        private void AddError(ErrorIndex error)
        {
            if (!Errors.Contains(error))
            {
                Errors.Add(error);
                _eventAggregator.GetEvent<ErrorOccurredEvent>().Publish(error);
            }
        }

        /// <summary>
        /// ErrorRemovedEvent is published only if the error was really in the list, so removing an
        /// absent error does nothing.
        /// </summary>
        private void RemoveError(ErrorIndex error)
        {
            if (Errors.Contains(error))
            {
                Errors.Remove(error);
                _eventAggregator.GetEvent<ErrorRemovedEvent>().Publish(error);
            }
        }

        /// <summary>
        /// Both the error byte and the mute flags are fetched before the scan, because
        /// IsErrorPresent and IsErrorMuted read their cached values. Errors already in the list
        /// stay, since AddError skips duplicates.
        /// </summary>
        private async Task LoadErrors()
        {
            try
            {
                await _controllerManager.ActiveController.LiveData.GetParameter<byte>(x => x.ControllerErrors).GetAsync(true);
                await _controllerManager.ActiveController.ErrorMuteFlags.GetAsync(true);

                foreach (ErrorIndex error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    if (IsErrorPresent(error) && !IsErrorMuted(error))
                    {
                        AddError(error);
                    }
                }
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(LoadErrors));
            }
        }
        /// <summary>
        /// Only the error byte is fetched here; the mute flags keep their cached value. Example:
        /// the list holds A and B, and the controller now reports B and C, none muted. A is removed
        /// (ErrorRemovedEvent), B stays, and C is added (ErrorOccurredEvent).
        /// </summary>
        private async void ErrorUpdate()
        {
            try
            {
                await _controllerManager.ActiveController.LiveData.GetParameter<byte>(x => x.ControllerErrors).GetAsync(false);

                foreach (ErrorIndex error in Errors.ToArray())
                {
                    if (!IsErrorPresent(error) || IsErrorMuted(error))
                    {
                        RemoveError(error);
                    }
                }

                foreach (ErrorIndex error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    if (IsErrorPresent(error) && !IsErrorMuted(error))
                    {
                        AddError(error);
                    }
                }
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(ErrorUpdate));
            }
        }

        /// <summary>
        /// Sets the bit only in the locally held flag value; MuteErrorAsync sends it to the
        /// controller. The exception is logged and rethrown so the caller can show its dialog.
        /// </summary>
        private void MuteError(ErrorIndex error)
        {
            try
            {
                _controllerManager.ActiveController.ErrorMuteFlags.Value =
                    _controllerManager.ActiveController.ErrorMuteFlags.Value.SetBit((byte)error);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(MuteError), e);
                throw;
            }
        }

        private void UnMuteError(ErrorIndex error)
        {
            try
            {
                _controllerManager.ActiveController.ErrorMuteFlags.Value =
                    _controllerManager.ActiveController.ErrorMuteFlags.Value.ResetBit((byte)error);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(UnMuteError), e);
                throw;
            }
        }
    }
}
