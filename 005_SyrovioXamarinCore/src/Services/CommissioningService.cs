/*
 * Keeps one in-memory commissioning record for the online active controller and moves it into the
 * permanent commissioning store when the controller goes offline. EnsureStarted subscribes to
 * controller events and then flushes any records already in the current store. Controller errors,
 * configuration set events and changes of two extended configuration properties each call
 * CreateOrSaveAsync. That method refreshes the shared CurrentCommissioning from the controller and
 * saves it to the current store. FlushCurrentCommissioningAsync converts the records, inserts them
 * into the commissioning store, empties the current store and resets CurrentCommissioning to null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Prism.Events;


namespace Syrovio.Xamarin.Core.Services
{
    public class CommissioningService : ICommissioningService
    {
        #region PrivateFields

        private readonly IBleControllerManager _controllerManager;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly ICurrentCommissioningDataStore _currentCommissioningDataStore;
        private readonly IEventAggregator _eventAggregator;

        #endregion PrivateFields



        #region Properties

        /// <summary>
        /// Once-only guard for EnsureStarted, so the event subscriptions are made a single time and
        /// no handler runs twice per event.
        /// </summary>
        private bool _isStarted;

        /// <summary>
        /// Null until CreateOrSaveAsync runs with an online controller, and null again after every
        /// flush. Later saves reuse the same instance.
        /// </summary>
        public CurrentCommissioning CurrentCommissioning { get; private set; }

        #endregion Properties



        #region Constructor

        public CommissioningService(
            IBleControllerManager controllerManager,
            ICommissioningDataStore commissioningDataStore,
            ICurrentCommissioningDataStore currentCommissioningDataStore,
            IEventAggregator eventAggregator)
        {
            _currentCommissioningDataStore = currentCommissioningDataStore;
            _commissioningDataStore = commissioningDataStore;
            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Being async void, callers cannot await the initial flush. Events that arrive while it
        /// runs can already reach CreateOrSaveAsync.
        /// </summary>
        public async void EnsureStarted()
        {
            if (_isStarted)
            {
                return;
            }
            // Set before subscribing, so any further call returns at the check above.
            _isStarted = true;

            Logger.Current.Debug($"{nameof(CommissioningService)} started.");

            _eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(OnActiveControllerConnectionChanged);

            _eventAggregator.GetEvent<ControllerErrorOccurredEvent>().Subscribe(_ => OnPcsParameterSetOrControllerErrorOccurred());
            _eventAggregator.GetEvent<ConfigurationParameterSetEvent>().Subscribe(_ => OnPcsParameterSetOrControllerErrorOccurred());
            _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>().Subscribe(OnParameterUpdated);

            // Here CurrentCommissioning is still null, so the flush loads every record from the
            // current store. Passing false keeps their stored LastModified values.
            await FlushCurrentCommissioningAsync(false);
        }

        #endregion Constructor

        #region EventHandler

        private async void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            // Only Offline triggers a flush. Other connection states are ignored here.
            if (controllerConnectionStateMessage.ControllerState == ControllerState.Offline)
            {
                // True stamps each flushed record with the time of the disconnect.
                await FlushCurrentCommissioningAsync(true);
            }
        }

        private async void OnParameterUpdated(PcsParameter parameter)
        {
            var metaData = parameter.ParameterMetaData;

            // Only changes in the extended configuration topic matter. Within it, only property
            // ids 0 and 2, named by the constants below, cause a save.
            if (metaData.TopicId != TopicIds.ConfigurationParameterExtended)
            {
                return;
            }

            const int propertyIdDeviceGroup = 0;
            const int propertyIdDeviceName = 2;

            if (metaData.PropertyId == propertyIdDeviceGroup || metaData.PropertyId == propertyIdDeviceName)
            {
               await CreateOrSaveAsync().ConfigureAwait(false);
            }
        }

        private async void OnPcsParameterSetOrControllerErrorOccurred()
        {
            await CreateOrSaveAsync().ConfigureAwait(false);
        }

        #endregion EventHandler



        #region IService

        /// <summary>
        /// Create or save the current commissioning on a device and revision basis
        /// </summary>
        public async Task<Commissioning> CreateOrSaveAsync()
        {
            // Without an online active controller nothing is saved. The existing instance,
            // possibly null, is returned as it is.
            if (_controllerManager.ActiveController == null || _controllerManager.ActiveController.State != ControllerState.Online)
                return CurrentCommissioning;

            try
            {
                if (CurrentCommissioning == null)
                    CurrentCommissioning = new CurrentCommissioning();

                // The timestamp is set before the controller data is copied in, so it is set even
                // if the copy throws.
                CurrentCommissioning.LastModified = DateTime.Now;

                CurrentCommissioning.InitializeFromController(_controllerManager.ActiveController);

                await _currentCommissioningDataStore.SaveOrUpdateAsync(CurrentCommissioning).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed. The caller still receives
                // CurrentCommissioning, which may be only partly updated.
                exception.TrackError("CommissioningService", "CreateOrSaveAsync");
            }

            return CurrentCommissioning;
        }

        private async Task FlushCurrentCommissioningAsync(bool updateDate)
        {
            try
            {
                // If a record is in memory, only that one is flushed. Otherwise every record held
                // in the current store is flushed.
                var currentCommissionings = CurrentCommissioning != null ? new List<CurrentCommissioning> { CurrentCommissioning } : await _currentCommissioningDataStore.LoadAllAsync().ConfigureAwait(false);

                // Cleared before the awaits, so a CreateOrSaveAsync running during the flush
                // starts a new instance instead of changing the records being moved.
                CurrentCommissioning = null;
                // The whole current store is emptied before the copies are inserted, even when
                // only the in-memory record is flushed.
                await _currentCommissioningDataStore.RemoveAllAsync().ConfigureAwait(false);

                foreach (var currentCommissioning in currentCommissionings)
                {
                    currentCommissioning.LastModified = updateDate ? DateTime.Now : currentCommissioning.LastModified;
                    // Each record is converted and inserted as a new row of the permanent
                    // commissioning store.
                    await _commissioningDataStore.InsertAsync(currentCommissioning.ToCommissioning());
                }
            }
            catch (Exception exception)
            {
                exception.TrackWarning("CommissioningService", "FlushCurrentCommissioningAsync");
            }
            finally
            {
                // Runs after success and failure alike, so the service never keeps a reference to
                // a flushed record.
                CurrentCommissioning = null;
            }
        }

        #endregion IService
    }
}
