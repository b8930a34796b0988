/*
 * Keeps a snapshot of the active controller's commissioning state and moves it into the
 * commissioning history when the controller goes offline. EnsureStarted subscribes once to
 * connection, error and parameter events, then flushes any snapshots left in the
 * current-commissioning store. Error, parameter-set and selected parameter-change events call
 * CreateOrSaveAsync, which refreshes the in-memory CurrentCommissioning from the online controller
 * and upserts it. FlushCurrentCommissioningAsync turns the snapshot, or the stored ones, into
 * Commissioning records and empties the current store. It leaves CurrentCommissioning null, so the
 * next save starts a new snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Services
{
    public class CommissioningService : ICommissioningService
    {
        private readonly IBleControllerManager _controllerManager;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly ICurrentCommissioningDataStore _currentCommissioningDataStore;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Guards EnsureStarted so the subscriptions and the startup flush happen only on the first
        /// call.
        /// </summary>
        private bool _isStarted;

        public CommissioningService(IBleControllerManager controllerManager, ICommissioningDataStore commissioningDataStore, ICurrentCommissioningDataStore currentCommissioningDataStore, IEventAggregator eventAggregator)
        {
            _currentCommissioningDataStore = currentCommissioningDataStore;
            _commissioningDataStore = commissioningDataStore;
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
        }

        /// <inheritdoc cref="ICommissioningService.CurrentCommissioning"/>
        public CurrentCommissioning CurrentCommissioning { get; private set; }

        /// <inheritdoc cref="ICommissioningService.EnsureStarted"/>
        public async void EnsureStarted()
        {
            if (_isStarted) return;
            _isStarted = true;

            Logger.Current.Debug($"{nameof(CommissioningService)} started.");
            _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(OnActiveControllerConnectionChanged);

            _eventAggregator.GetEvent<ControllerErrorOccurredEvent>().Subscribe((PcsParameter _) => OnPcsParameterSetOrControllerErrorOccurred());
            _eventAggregator.GetEvent<ConfigurationParameterSetEvent>().Subscribe((PcsParameter _) => OnPcsParameterSetOrControllerErrorOccurred());
            _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>().Subscribe(OnParameterUpdated);

            // Passing false keeps the stored LastModified of recovered snapshots instead of
            // stamping them with the current time.
            await FlushCurrentCommissioningAsync(false);
        }

        private async void OnActiveControllerConnectionChanged(Messages.CurrentController.ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            if (controllerConnectionStateMessage.ControllerState == ControllerState.Offline)
            {
                // Only the Offline state closes the snapshot, stamping the current time as
                // LastModified; other state changes are ignored.
                await FlushCurrentCommissioningAsync(true);
            }
        }

        private async void OnParameterUpdated(PcsParameter parameter)
        {
            var metadata = parameter.ParameterMetaData;
            // Only extended configuration or extended network command parameters trigger a
            // snapshot; other parameter changes are ignored.
            if (metadata.TopicId == TopicIds.ConfigurationParameterExtended)
            {
                // whenever an extended configuration command or an extended network command is send
                // create or save a snapshot
                if (metadata.PropertyId == PcsConfigurationParamIds.ConfPcsExtConfCmd || metadata.PropertyId == PcsConfigurationParamIds.ConfPcsExtNwCmd)
                {
                    await CreateOrSaveAsync().ConfigureAwait(false);
                }
            }
        }

        private async void OnPcsParameterSetOrControllerErrorOccurred()
        {
            await CreateOrSaveAsync().ConfigureAwait(false);
        }

        /// <inheritdoc cref="ICommissioningService.CreateOrSaveAsync"/>
        public async Task<Commissioning> CreateOrSaveAsync()
        {
            // Without an online active controller, nothing is read or saved, and the current
            // snapshot is returned unchanged even if it is null.
            if (_controllerManager.ActiveController == null || _controllerManager.ActiveController.State != ControllerState.Online)
            {
                return CurrentCommissioning;
            }

            try
            {
                if (CurrentCommissioning == null)
                {
                    // Created lazily on the first save after a flush, so each online period gets
                    // its own snapshot object.
                    CurrentCommissioning = new CurrentCommissioning();
                }

                CurrentCommissioning.LastModified = DateTime.Now;
                // The timestamp and the controller state are refreshed on every call, so repeated
                // events overwrite the same snapshot instead of adding new ones.
                CurrentCommissioning.InitializeFromController(_controllerManager.ActiveController);

                await _currentCommissioningDataStore.SaveOrUpdateAsync(CurrentCommissioning).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Failures are tracked and swallowed, and the caller still receives the snapshot
                // as it stands.
                Track.TrackError(e, nameof(CommissioningService), nameof(CreateOrSaveAsync));
            }
            return CurrentCommissioning;
        }

        private async Task FlushCurrentCommissioningAsync(bool updateDate)
        {
            try
            {
                List<CurrentCommissioning> currentCommissionings;
                // An in-memory snapshot takes priority. Persisted snapshots are loaded only when
                // none is held, as at startup.
                if (CurrentCommissioning != null)
                {
                    currentCommissionings = new List<CurrentCommissioning>() { CurrentCommissioning };
                }
                else
                {
                    currentCommissionings = await _currentCommissioningDataStore.LoadAllAsync().ConfigureAwait(false);
                }

                CurrentCommissioning = null;
                // The current store is emptied before the snapshots are inserted into the
                // commissioning store.
                await _currentCommissioningDataStore.RemoveAllAsync().ConfigureAwait(false);

                foreach (var cc in currentCommissionings)
                {
                    cc.LastModified = updateDate ? DateTime.Now : cc.LastModified;
                    // Each snapshot becomes a separate Commissioning record.
                    await _commissioningDataStore.InsertAsync(cc.ToCommissioning());
                }
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(CommissioningService), nameof(FlushCurrentCommissioningAsync));
            }
            finally
            {
                // Clears the snapshot on failure too, so the next CreateOrSaveAsync always starts
                // a new one.
                CurrentCommissioning = null;
            }
        }
    }
}
