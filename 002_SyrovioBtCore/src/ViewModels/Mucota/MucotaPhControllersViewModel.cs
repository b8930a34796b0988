/*
 * Manages the list of Bluetooth controllers found while scanning: it builds a
 * MucotaControllerViewModel per device, tracks which ones the user selects, and republishes
 * selection counts to the view and to the parent MucotaViewModel.
 * CreateControllerVmFromDeviceAsync fills each item with its custom name, the newest available
 * controller and Bluetooth-module firmware versions, and any stored admin password; AddController
 * then subscribes to the item's property changes. ControllerUpdateDataAsync is a background loop
 * that, while the parent stays in phase 1, visits each controller in turn to read its state and
 * verify a stored admin password, disconnecting after each visit.
 * IsTaskUpdateDataAndPasswordInExecution is both its running flag and the means to stop it.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Bt.Core.Services;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    /// <summary>
    /// ParentVm has to be set before item selection events fire or IsNextButtonVisible is read,
    /// since those use it without a null check; RefreshUiControls alone allows it to be null.
    /// </summary>
    [Permission(Contracts.AppType.Config)]
    public class MucotaPhControllersViewModel : ConnectionBaseViewModel
    {
        protected readonly IBluetoothService BtService;
        protected readonly IKnownControllersDataStore KnownControllersDataStore;
        protected readonly IFirmwareUpdateService FwUpdateService;

        private bool _isControllersListUpdating;
        private bool _isUpdateOldControllersData;

        /// <summary>
        /// Set true when the update loop starts and false on every exit; clearing it from outside
        /// makes the loop stop before the next controller.
        /// </summary>
        public bool IsTaskUpdateDataAndPasswordInExecution { get; set; }

        public MucotaViewModel ParentVm { get; set; }

        #region ------------  Accessor --------------------
        
        public ObservableCollectionEx<MucotaControllerViewModel> Controllers { get; } = new ObservableCollectionEx<MucotaControllerViewModel>();

        /// <summary>
        /// Shown only while the parent is in phase 1 and at least one controller is selected.
        /// </summary>
        public bool IsNextButtonVisible {
            get { return ParentVm.IsPhase1 && SelectedItems > 0; }              
        }

        /// <summary>
        /// False for an empty list; otherwise true if any item reports IsSelectable.
        /// </summary>
        public bool HasControllersSelectable {
            get {
                if (Controllers.Count > 0) {
                    return Controllers.Any(x => x.IsSelectable);
                }
                return false;
            }
        }

        public bool IsControllerListEmpty 
        {
            get { return Controllers.Count == 0; }
        }

        public int SelectedItems 
        {
            get { return SelectedControllers.Count(); }
        }

        /// <summary>
        /// Selected count over total count, for example 2 of 5 selected gives "2/5".
        /// </summary>
        public string SelectedDevicesInList 
        {
            get { return SelectedItems + "/" + (Controllers?.Count ?? 0); }
        }

        /// <summary>
        /// Builds a new list on each read, and SelectedItems counts it, so each read scans all of
        /// Controllers.
        /// </summary>
        public List<MucotaControllerViewModel> SelectedControllers 
        {
            get { return Controllers.Where(x => x.IsSelected).ToList(); }
        }
        #endregion

        /// <summary>
        /// Returns early on an unchanged value, so repeated assignments raise no event;
        /// IsUpdateOldControllersData follows the same rule.
        /// </summary>
        public bool IsControllersListUpdating {
            get { return _isControllersListUpdating; }
            set {
                if (_isControllersListUpdating == value) {
                    return;
                }
                _isControllersListUpdating = value;
                RaisePropertyChanged(() => IsControllersListUpdating);
            }
        }

        public bool IsUpdateOldControllersData 
        {
            get { return _isUpdateOldControllersData; }
            set {
                if (_isUpdateOldControllersData == value) {
                    return;
                }
                _isUpdateOldControllersData = value;
                RaisePropertyChanged(() => IsUpdateOldControllersData);
            }
        }

        public MucotaPhControllersViewModel(IBluetoothService bleService, IKnownControllersDataStore knownControllersDataStore, 
            IFirmwareUpdateService fwUpdateService)
        {
            BtService = bleService;
            KnownControllersDataStore = knownControllersDataStore;
            FwUpdateService = fwUpdateService;
            InitializeCommands();
        }

        /// <summary>
        /// Attached to each item by AddController. Only IsSelected changes republish the counts and
        /// the Next button, but any item property change makes the parent refresh.
        /// </summary>
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected") 
            {
                RaisePropertyChanged(() => SelectedItems);
                RaisePropertyChanged(() => SelectedDevicesInList);
                RaisePropertyChanged(() => IsNextButtonVisible);
            }
            ParentVm.RefreshUiControls();
        }

        #region  Commands 
        public ICommand UpdateControllerListCommand {
            get;
            private set;
        }

        public ICommand SelectAllCommand {
            get;
            private set;
        }

        public ICommand UnselectAllCommand {
            get;
            private set;
        }

        /// <summary>
        /// One pass visits every controller, then waits 2 s before the next pass; the loop ends
        /// when the parent leaves phase 1 or the flag is cleared, and the finally block clears the
        /// flag in every case. step records the stage reached, 1 for the pass, 2 for reading state,
        /// 3 for checking the password, so the log shows where an exception happened.
        /// </summary>
        public async Task ControllerUpdateDataAsync()
        {
            IsTaskUpdateDataAndPasswordInExecution = true;
            int step = 0;
            try {
                while (ParentVm.IsPhase1 && IsTaskUpdateDataAndPasswordInExecution) {
                    step = 1;
                    if (Controllers.Count > 0) {
                        foreach (MucotaControllerViewModel controller in Controllers) {
                            if (IsTaskUpdateDataAndPasswordInExecution == false) { break; }
                            controller.IsInUpdateData = true;
                            bool isStateRead = false;
                            bool isPwdChecked = false;
                            try {
                                #region -------  read Device info 
                                // State is read only from controllers using the older advertising
                                // format whose data collection is not yet complete; a 1 s pause
                                // follows each read.
                                if (   (controller.IsNewAdvertisingVersion == false) 
                                    && (controller.IsDataCollectionCompleted == false)) {
                                    step = 2;
                                    isStateRead = await controller.ReadDeviceStateFromControllerAsync();
                                    await Task.Delay(1000);
                                }
#endregion

                                #region ---------  read admin password  -----------
                                // Only a known controller with a non-empty stored admin password
                                // that is not yet marked as checked gets a password check, again
                                // followed by a 1 s pause.
                                if (   controller.KnownController 
                                    && (controller.KnownAdminPassword != "") 
                                    && (controller.IsKnownPasswordChecked == false)) {
                                    step = 3;
                                    isPwdChecked = await controller.CheckKnownAdminPasswordAsync();
                                    await Task.Delay(1000);
                                }
#endregion
                            }
                            catch (Exception ex) {
                                // A failure in either read is logged with its step and the loop
                                // goes on to the next controller; the result of a read that threw
                                // stays false.
                                controller.IsInUpdateData = false;
                                Console.WriteLine("ERROR in ControllerUpdateDataAsync for controller => Step " + step + ":   " + ex);
                            }
                            finally {
                                // Runs whether or not a read failed, so the connection used for
                                // this visit is dropped before the next controller is visited.
                                if (controller.IsConnected) {
                                    await controller.BtService.DirectDisconnectionAsync(controller.Device);
                                }
                            }
                            // True if either the state read or the password check returned true
                            // during this visit, false if both were skipped or failed.
                            controller.IsNewData = isStateRead || isPwdChecked;
                            controller.IsInUpdateData = false;
                        }
                    }
                    await Task.Delay(2000);
                }
            }
            catch (Exception ex) {
                // Reached by exceptions outside the per-controller try, for example one thrown
                // while disconnecting in its finally block; this ends the whole loop.
                IsTaskUpdateDataAndPasswordInExecution = false;
                Console.WriteLine("ERROR in ControllerUpdateDataAsync => Step " + step + ":   " + ex);
            }
            finally {
                IsTaskUpdateDataAndPasswordInExecution = false;
                Console.WriteLine("ControllerUpdateDataAsync => Exit");
            }
        }

        /// <summary>
        /// Waits 3 s, then runs the update loop; the running flag is cleared on every exit path.
        /// </summary>
        private async Task ControllersListUpdateDataAndPasswordAsync()
        {
            await Task.Delay(3000);
            try {
                IsTaskUpdateDataAndPasswordInExecution = true;
                await ControllerUpdateDataAsync();
            }
            catch (Exception ex) {
                IsTaskUpdateDataAndPasswordInExecution = false;
                Console.WriteLine($"Error in 'TaskUpdateDataAnPasswordInExecution': {ex}");
            }
            finally {
                IsTaskUpdateDataAndPasswordInExecution = false;
            }
        }
        #endregion

        /// <summary>
        /// The password-checked flag starts false so the update loop will consider this item; each
        /// available firmware version stays unset when no description exists for the item's
        /// controller type.
        /// </summary>
        public async Task<MucotaControllerViewModel> CreateControllerVmFromDeviceAsync(IDevice device)
        {
            var controllerVm = new MucotaControllerViewModel(device, BtService, KnownControllersDataStore, UserService);
            controllerVm.IsKnownPasswordChecked = false;
            await controllerVm.UpdateCustomNameAsync();

            var firmwareDescription = FwUpdateService.GetLastestFirmwareDescription(controllerVm.ControllerType,
                FirmwareUpdateService.FirmwareTypes.Controller);
            if (firmwareDescription != null) {
                controllerVm.AvailableFwVersion = firmwareDescription.Version;
            }

            firmwareDescription = FwUpdateService.GetLastestFirmwareDescription(controllerVm.ControllerType,
                FirmwareUpdateService.FirmwareTypes.BtModule);
            if (firmwareDescription != null) {
                controllerVm.AvailableBtFwVersion = firmwareDescription.Version;
            }

            //if central have Data in database - add known controller flags and set known password
            var controllerInfo = await KnownControllersDataStore.LoadControllerByIdNumberAsync(device.Id);
            // The device Id is the lookup key; a stored record marks the item as known and
            // supplies the admin password the update loop later checks.
            if (controllerInfo != null) {
                controllerVm.KnownController = true;
                controllerVm.KnownAdminPassword = controllerInfo.AdminPassword;
            }

            return controllerVm;
        }


        public void InitializeCommands()
        {
            // IsControllersListUpdating stays true for the whole scan, because the command awaits
            // the parent's StartScanningAsync before clearing it.
            UpdateControllerListCommand = new Command(async () =>
            {
                IsControllersListUpdating = true;
                await ParentVm.StartScanningAsync();
                IsControllersListUpdating = false;
            });

            // The busy flag is set and cleared around a synchronous loop, so it is true only while
            // the items are being changed.
            SelectAllCommand = new Command(() =>
            {
                IsControllersListUpdating = true;
                SelectAllControllerInList(true);
                IsControllersListUpdating = false;
            });

            UnselectAllCommand = new Command(() =>
            {
                IsControllersListUpdating = true;
                SelectAllControllerInList(false);
                IsControllersListUpdating = false;
            });
        }

        /// <summary>
        /// Subscribing here is what links each item's selection changes to the counts and the Next
        /// button.
        /// </summary>
        public void AddController(MucotaControllerViewModel controller)
        {
            Controllers.Add(controller);
            controller.PropertyChanged += ItemPropertyChanged;
            RefreshUiControls();
        }

        public void ClearControllerList()
        {
            Controllers.Clear();   
            RefreshUiControls();
        }

        /// <summary>
        /// Sets every item to the same state, then one refresh republishes all list-dependent
        /// properties after the last item changes.
        /// </summary>
        private void SelectAllControllerInList(bool select)
        {
            foreach (MucotaControllerViewModel controller in Controllers) {
                controller.IsSelected = select;
            }
            RefreshUiControls();
        }

        /// <summary>
        /// Republishes every property derived from Controllers; while ParentVm is still null the
        /// parent refresh is skipped.
        /// </summary>
        private void RefreshUiControls() 
        {
            RaisePropertyChanged(() => IsControllerListEmpty);
            RaisePropertyChanged(() => SelectedDevicesInList);
            RaisePropertyChanged(() => IsNextButtonVisible);
            RaisePropertyChanged(() => HasControllersSelectable);
            ParentVm?.RefreshUiControls();
        }
    }
}
