/*
 * Keeps a list of controller errors that are present and not muted. It mirrors two bit fields on
 * the active controller: the error bits in its live data and its mute flags, with each ErrorIndex
 * used as a bit position. Going Online reads both fields and adds matching errors; Offline or
 * Connecting clears the list. A controller error event rereads the error bits and reconciles the
 * list. AddError and RemoveError are the only places the list changes, and they publish added or
 * removed events. MuteErrorAsync flips a mute bit locally, updates the list and writes the flags
 * to the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Prism.Events;


namespace Syrovio.Xamarin.Core.Services
{
    public class ControllerErrorService : IControllerErrorService
    {
        #region PrivateFields

        private readonly IBleControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserDialogs _userDialogs;

        #endregion PrivateFields



        #region Constructor

        public ControllerErrorService(IBleControllerManager controllerManager, IEventAggregator eventAggregator, IUserDialogs userDialogs)
        {
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            _userDialogs = userDialogs;

            // Created before the subscriptions below, so a handler never sees a null list.
            Errors = new List<ErrorIndex>();

            eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(OnDeviceStateChanged);
            // The event payload is ignored; the handler rereads the error bits from the
            // controller.
            eventAggregator.GetEvent<ControllerErrorOccurredEvent>().Subscribe(_ => OnDeviceErrorOccurred());
        }

        private async void OnDeviceStateChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case ControllerState.Offline:
                case ControllerState.Connecting:
                    // Iterates over a snapshot because RemoveError changes Errors. Each removal
                    // publishes its own ErrorRemovedEvent.
                    foreach (var error in Errors.ToArray())
                    {
                        RemoveError(error);
                    }
                    break;

                case ControllerState.Online:
                    await LoadErrors();
                    break;

                default:
                    // Any state other than the three handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion Constructor



        #region Properties

        /// <summary>
        /// Holds each error at most once, because AddError checks for duplicates.
        /// </summary>
        public List<ErrorIndex> Errors { get; }

        #endregion Properties



        #region Methods

        /// <summary>
        /// With state true, the error is muted and dropped from the list. With state false, it is
        /// unmuted and listed again only if its bit is set in the last read live data. For error 3,
        /// muting sets bit 3 of the mute flags. The list changes before the flags are sent with
        /// SetAsync, so an exception there ends in the error dialog with the local change already
        /// made.
        /// </summary>
        public async Task MuteErrorAsync(ErrorIndex error, bool state)
        {
            try
            {
                if (state)
                {
                    MuteError(error);
                    if (Errors.Contains(error))
                        RemoveError(error);
                }
                else
                {
                    UnMuteError(error);
                    if (IsErrorPresent(error))
                        AddError(error);
                }

                if (_controllerManager.ActiveController != null)
                    await _controllerManager.ActiveController.ErrorMuteFlags.SetAsync();
            }
            catch (Exception exception)
            {
                Logger.Current.Exception("MuteErrorAsync", exception);
                await _userDialogs.ShowErrorDialogAsync(state ? AppResources.ErrorDuringMuteingTheError : AppResources.ErrorDuringUnmuteingTheError, 2000);
            }
        }

        public bool IsErrorMuted(ErrorIndex error)
        {
            // Reads the cached flag value without fetching it from the controller. Needs a
            // non-null ActiveController.
            return _controllerManager.ActiveController.ErrorMuteFlags.Value.IsBitSet((byte)error);
        }

        public bool IsErrorPresent(ErrorIndex @error)
        {
            // Tests the last fetched live-data error bits; the caller must have read them first.
            return _controllerManager.ActiveController.LiveData.ControllerErrors.IsBitSet((byte)error);
        }

        #endregion Methods

        #region PrivateMethods

        private void OnDeviceErrorOccurred()
        {
            ErrorUpdate();
        }

        /// <summary>
        /// Setz den Fehler, sendet Event usw.
        /// </summary>
        private void AddError(ErrorIndex error)
        {
            // Publishes ErrorOccurredEvent only when the error was not already listed.
            if (!Errors.Contains(error))
            {
                Errors.Add(error);
                _eventAggregator.GetEvent<ErrorOccurredEvent>().Publish(error);
            }
        }

        /// <summary>
        /// Löscht den Fehler, sendet Event usw.
        /// </summary>
        private void RemoveError(ErrorIndex error)
        {
            // Publishes ErrorRemovedEvent only when the error was actually listed.
            if (Errors.Contains(error))
            {
                Errors.Remove(error);
                _eventAggregator.GetEvent<ErrorRemovedEvent>().Publish(error);
            }
        }

        /// <summary>
        /// Fetches both the error bits and the mute flags, then only adds errors; it never removes
        /// any. It is called on Online, after Offline or Connecting has cleared the list.
        /// </summary>
        private async Task LoadErrors()
        {
            try
            {
                await _controllerManager.ActiveController.LiveData.GetParameter(i => i.ControllerErrors).GetAsync();
                await _controllerManager.ActiveController.ErrorMuteFlags.GetAsync();

                foreach (var error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    ErrorIndex errorIndex = (ErrorIndex)error;
                    if (IsErrorPresent(errorIndex))
                    {
                        if (!IsErrorMuted(errorIndex))
                            AddError(errorIndex);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.TrackError(GetType().Name, nameof(LoadErrors));
            }
        }

        /// <summary>
        /// Refreshes only the error bits; the mute flags come from the cache. Stale entries are
        /// removed first, then present unmuted errors are added. Example: Errors holds A, and only
        /// B's bit is now set; A is removed and B is added, each with its event.
        /// </summary>
        private async void ErrorUpdate()
        {
            try
            {
                await _controllerManager.ActiveController.LiveData.GetParameter(i => i.ControllerErrors).GetAsync();

                foreach (var error in Errors.ToArray())
                {
                    if (!IsErrorPresent(error) || IsErrorMuted(error))
                        RemoveError(error);
                }

                foreach (var error in Enum.GetValues(typeof(ErrorIndex)))
                {
                    ErrorIndex errorIndex = (ErrorIndex)error;
                    if (IsErrorPresent(errorIndex))
                    {
                        if (!IsErrorMuted(errorIndex))
                            AddError(errorIndex);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.TrackError(GetType().Name, nameof(ErrorUpdate));
            }
        }

        private void MuteError(ErrorIndex error)
        {
            try
            {
                // SetBit returns a new value that replaces the cached flags. The controller only
                // receives it when ErrorMuteFlags.SetAsync runs.
                _controllerManager.ActiveController.ErrorMuteFlags.Value = _controllerManager.ActiveController.ErrorMuteFlags.Value.SetBit((byte)error);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(MuteError), exception);
                // Rethrown so MuteErrorAsync can catch it and show the mute failure dialog.
                throw;
            }
        }

        private void UnMuteError(ErrorIndex error)
        {
            try
            {
                _controllerManager.ActiveController.ErrorMuteFlags.Value = _controllerManager.ActiveController.ErrorMuteFlags.Value.ResetBit((byte)error);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(UnMuteError), exception);
                throw;
            }
        }

        #endregion

    }
}
