/*
 * A base view model for screens that list Bluetooth controllers. It holds the Bluetooth service,
 * the known-controllers store and the firmware-update service, and its constructor calls three
 * overridable hooks in order: variables, then commands, then event subscriptions. The subscribed
 * events for scan start, scan end, device discovery and advertisement updates either refresh
 * IsScanning or forward to DeviceDiscovered and ControllerAdvDataUpdate, which derived classes
 * override. Close and Suspended stop scanning before running the base behaviour, and
 * StopScanningAsync also clears the ShouldScan flag that subclasses use.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.Bluetooth;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Extensions;

namespace Syrovio.Bt.Core.ViewModels.Items
{
    [Permission(AppType.Control)]
    public class BaseControllersListViewModel : ConnectionBaseViewModel
    {
        #region Variables
        protected readonly IBluetoothService BtService;
        protected readonly IKnownControllersDataStore KnownControllersDataStore;
        protected readonly IFirmwareUpdateService FwUpdateService;
        #endregion End Variables
        #region Properties

        /// <summary>
        /// Has no backing field. Bindings learn of a change only when the scan-started and
        /// scan-ended handlers raise PropertyChanged.
        /// </summary>
        public bool IsScanning => BtService.IsScanning;

        /// <summary>
        /// Records whether scanning is wanted, which is separate from whether a scan is running.
        /// StopScanningAsync clears it first, so any restart logic in a subclass sees scanning as
        /// off even if the stop call fails.
        /// </summary>
        protected bool ShouldScan { get; set; }

        #endregion End Properties

        #region Constructors

        public BaseControllersListViewModel(IBluetoothService bleService,
            IKnownControllersDataStore knownControllersDataStore, IFirmwareUpdateService fwUpdateService)
        {
            BtService = bleService;
            KnownControllersDataStore = knownControllersDataStore;
            FwUpdateService = fwUpdateService;

            // These hooks are virtual and run from the base constructor, so an override executes
            // before the derived constructor body. It cannot rely on fields that the derived
            // constructor sets.
            InitializeVariables();

            InitializeCommands();

            SubscribeEvents();
        }

        #endregion End Constructors
        #region Base methods...

        /// <summary>
        /// Errors are caught inside StopScanningAsync, so the base close still runs when stopping
        /// the scan fails.
        /// </summary>
        public override async Task<bool> Close()
        {
            await StopScanningAsync();
            return await base.Close();
        }

        /// <summary>
        /// The base Suspended runs only after the stop completes. Being async void, this override
        /// returns to its caller at the first await.
        /// </summary>
        public override async void Suspended()
        {
            await StopScanningAsync();
            base.Suspended();
        }

        #endregion End Base methods...

        #region Events...

        protected virtual void OnScanningForControllersStarted()
        {
            RaisePropertyChanged(() => IsScanning);
        }

        protected virtual void OnScanningForControllersEnded(ScanningForControllersEndedMessage message)
        {
            RaisePropertyChanged(() => IsScanning);
        }

        /// <summary>
        /// Failures are logged and also shown to the user. Only exceptions raised before the
        /// override's first await reach this catch, because DeviceDiscovered is async void.
        /// </summary>
        protected virtual void OnDeviceDiscovered(ControllerDiscoveredMessage message)
        {
            try
            {
                DeviceDiscovered(message.Device);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("OnDeviceDiscovered", ex);
                UserDialogs.ShowErrorDialogAsync(AppResources.ErrorAfterDiscoveringController);
            }

        }

        /// <summary>
        /// Failures here are only logged, with no dialog, unlike discovery failures.
        /// </summary>
        protected virtual void OnControllerAdvDataUpdate(ControllerAdvDataUpdateMessage message)
        {
            try
            {
                ControllerAdvDataUpdate(message);

            }
            catch (Exception ex)
            {
                Logger.Current.Exception("OnDeviceDiscovered", ex);
            }
        }

        #endregion End Events...

        #region Methods...

        /// <summary>
        /// The service stop is requested only when the service reports an active scan. A failure is
        /// logged and shown in an error dialog rather than thrown.
        /// </summary>
        protected async Task StopScanningAsync()
        {
            try
            {
                ShouldScan = false;
                if (BtService.IsScanning)
                    await BtService.StopScanningForControllersAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("StopScanningAsync", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorStoppingTheScanning);
            }
        }

        /// <summary>
        /// Awaits the custom-name lookup before returning, so the caller receives an item whose
        /// name is already resolved. UserService comes from the base class.
        /// </summary>
        protected async Task<BaseControllerViewModel> CreateControllerVmFromDeviceAsync(IDevice device)
        {
            var controllerVm = new BaseControllerViewModel(device, BtService, KnownControllersDataStore, UserService);
            await controllerVm.UpdateCustomNameAsync();

            return controllerVm;
        }
        #endregion End Methods...
        #region Abstract Methods
        /// <summary>
        /// Empty hook, called first by the constructor.
        /// </summary>
        protected virtual void InitializeVariables()
        {
            
        }

        /// <summary>
        /// Empty hook, called by the constructor after InitializeVariables.
        /// </summary>
        protected virtual void InitializeCommands()
        {
            
        }

        /// <summary>
        /// Two events carry no payload, and three pass a message to their handler. Overrides that
        /// add subscriptions should call this base method to keep these ones.
        /// </summary>
        protected virtual void SubscribeEvents()
        {
            EventAggregator.Subscribe<BleScanStartedEvent>(OnScanningForControllersStarted);
            EventAggregator.Subscribe<BleScanEndedEvent, ScanningForControllersEndedMessage>(OnScanningForControllersEnded);
            EventAggregator.Subscribe<ControllerDiscoveredEvent, ControllerDiscoveredMessage>(OnDeviceDiscovered);
            EventAggregator.Subscribe<ControllerAdvDataUpdateEvent, ControllerAdvDataUpdateMessage>(OnControllerAdvDataUpdate);
        }

        /// <summary>
        /// No-op in the base class. Derived classes add or refresh a list item per discovered
        /// device.
        /// </summary>
        protected virtual async void DeviceDiscovered(IDevice device)
        {
           
        }

        /// <summary>
        /// No-op in the base class. Derived classes apply updated advertisement data to the
        /// matching item.
        /// </summary>
        protected virtual void ControllerAdvDataUpdate(ControllerAdvDataUpdateMessage message)
        {
           
        }

        #endregion End Abstract Methods...

        public void UpdateControllerListShown()
        {
        }
    }
}
