/*
 * Holds the maintenance actions a user can pick for a group of controllers, such as factory reset,
 * password changes, firmware upgrade, configuration upload and clock sync, and exposes each one as
 * a bool the view binds to. Each toggle setter writes its backing field and marks or unmarks the
 * matching ActionVM in ActionsList through SelectActionItem. It then raises change events for
 * itself and for its group's Modified flag and calls RefreshUiControls, which republishes the
 * selection list and count and asks the parent view model to refresh. ActionsList and the default
 * profile are built once in the constructor. A different profile comes back from a modal selection
 * screen through a callback that reads the chosen item from a stored parameter object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using PCLStorage;
using Xamarin.Forms;
using ProfileListItemViewModel = Syrovio.Bt.Core.ViewModels.Items.ProfileListItemViewModel;

namespace Syrovio.Bt.Core.ViewModels.Mucota
{
    /// <summary>
    /// ParentVm is assigned from outside after construction, so refreshes raised while the
    /// constructor runs reach only this object.
    /// </summary>
    public class MucotaPhActionsViewModel : BaseViewModel
    {
        private bool _fwUpgradeEnabled;
        private bool _resetToFactoryNew;
        private bool _synchronizeRTC;
        private bool _enableProfileUpload;
        private bool _enableLr;
        private bool _adminPwdEnabled;
        private string _adminPwd;
        private bool _userPwdEnabled;
        private string _userPwd;
        private bool _useGroupAddressOfDrivers;
        private bool _useColorTempInfoOfDrivers;
        /// <summary>
        /// Kept in a field so that OnSelectProfileUIAsync, invoked later as the OnSelect callback,
        /// can read the profile the selection screen wrote into this same object.
        /// </summary>
        private MucotaSelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        private ProfileListItemViewModel _profileListItem;
        private ICommand _selectConfigurationCommand;

        /// <summary>
        /// Filled once by InitializeComponents in priority order 0 to 5; entries are never removed,
        /// only their IsSelected flags change.
        /// </summary>
        public List<ActionVM> ActionsList { get; } = new List<ActionVM>();

        public MucotaViewModel ParentVm { get; set; }

        /// <summary>
        /// Builds a new list on each read, so bindings see the current selection only after
        /// RefreshUiControls raises a change for it.
        /// </summary>
        public List<ActionVM> SelectedActions {
            get { return ActionsList.Where(x => x.IsSelected).ToList(); }
        }

        /// <summary>
        /// Counts the entries marked selected; for example, with reset and user password toggled on
        /// it is 2.
        /// </summary>
        public int SelectedActionsCounter {
            get { return SelectedActions.Count; }
        }

        #region -------------------- Firmware Update / Reset ---------------

        public bool IsGroupFwUpdateResetVisible {
            get { return true; }
        }

        /// <summary>
        /// True when any of the three toggles in this group is on; each of those setters raises a
        /// change for it.
        /// </summary>
        public bool IsGroupFwUpdateResetModified {
            get { return FwUpgradeEnabled || ResetToFactoryNew || SynchronizeRTC; }
        }

        public bool UpgradeSettingLocked { get; set; } //per device property

        public bool FwUpgradeEnabled {
            get { return _fwUpgradeEnabled; }
            set {
                _fwUpgradeEnabled = value;
                // Keeps ActionsList in step with the toggle; it runs before RefreshUiControls so
                // the republished selection count already includes this change.
                SelectActionItem(MucotaActionModel.ActionTypes.UpgradeFw, value); 
                RaisePropertyChanged(() => FwUpgradeEnabled);
                RaisePropertyChanged(() => IsGroupFwUpdateResetModified);
                RefreshUiControls();
            }
        }

        public bool ResetToFactoryNew {
            get { return _resetToFactoryNew; }
            set {
                _resetToFactoryNew = value;
                SelectActionItem(MucotaActionModel.ActionTypes.ResetToFactoryDefault, value);
                RaisePropertyChanged(() => ResetToFactoryNew);
                RaisePropertyChanged(() => IsGroupFwUpdateResetModified);
                RefreshUiControls();
            }
        }

        public bool SynchronizeRTC {
            get { return _synchronizeRTC; }
            set {
                _synchronizeRTC = value;
                SelectActionItem(MucotaActionModel.ActionTypes.SynchronizeRTC, value);
                RaisePropertyChanged(() => SynchronizeRTC);
                RaisePropertyChanged(() => IsGroupFwUpdateResetModified);
                RefreshUiControls();
            }
        }

        #endregion

        #region -------------------- Profile Configuration ---------------

        public bool IsGroupProfileConfigurationVisible {
            get {
                return true;
            }
        }

        public bool IsGroupProfileConfigurationModified {
            get { return EnableProfileUpload || EnableLr; }
        }

        public bool ConfigurationSettingLocked { get; set; } //per device property

        public bool EnableProfileUpload {
            get { return _enableProfileUpload; }
            set {
                _enableProfileUpload = value;
                SelectActionItem(MucotaActionModel.ActionTypes.UploadConfigurations, value);
                RaisePropertyChanged(() => EnableProfileUpload);
                RaisePropertyChanged(() => IsGroupProfileConfigurationModified);
                RefreshUiControls();
            }
        }

        /// <summary>
        /// Changing the profile does not touch ActionsList; it only republishes the name, the group
        /// flag and the parent's UI state.
        /// </summary>
        public ProfileListItemViewModel SelectedProfile {
            get { return _profileListItem; }
            set {
                _profileListItem = value;
                RaisePropertyChanged(() => SelectedProfile);
                RaisePropertyChanged(() => SelectedProfileName);
                RaisePropertyChanged(() => IsGroupProfileConfigurationModified);
                RefreshUiControls();
            }
        }

        /// <summary>
        /// Reads through SelectedProfile, which InitializeComponents sets during construction, so
        /// the default profile's name is what the view shows first.
        /// </summary>
        public string SelectedProfileName {
            get { return SelectedProfile.Name; }
        }

        public bool EnableLr {
            get { return _enableLr; }
            set {
                _enableLr = value;
                SelectActionItem(MucotaActionModel.ActionTypes.EnableLr, value);
                RaisePropertyChanged(() => EnableLr);
                RaisePropertyChanged(() => IsGroupProfileConfigurationModified);
                RefreshUiControls();
            }
        }

        #endregion

        #region -------------------- Login Configuration -----------------

        public bool IsGroupPasswordVisible {
            get { return true; }
        }

        public bool IsGroupPasswordModified {
            get { return AdminPwdEnabled || UserPwdEnabled; }
        }

        public bool AdminPwdEnabled {
            get { return _adminPwdEnabled; }
            set {
                _adminPwdEnabled = value;
                SelectActionItem(MucotaActionModel.ActionTypes.SetAdminPassword, value);
                RaisePropertyChanged(() => AdminPwdEnabled);
                RaisePropertyChanged(() => IsGroupPasswordModified);
                RefreshUiControls();
            }
        }

        public bool AdminPwdLocked { get; set; } //per device property

        /// <summary>
        /// The password text is held here; whether a password action is queued depends only on
        /// AdminPwdEnabled, not on this text.
        /// </summary>
        public string AdminPwd {
            get { return _adminPwd; }
            set {
                _adminPwd = value;
                RaisePropertyChanged(() => AdminPwd);
                RaisePropertyChanged(() => IsGroupPasswordModified);
                RefreshUiControls();
            }
        }

        public bool UserPwdEnabled {
            get { return _userPwdEnabled; }
            set {
                _userPwdEnabled = value;
                SelectActionItem(MucotaActionModel.ActionTypes.SetUserPassword, value);
                RaisePropertyChanged(() => UserPwdEnabled);
                RaisePropertyChanged(() => IsGroupPasswordModified);
                RefreshUiControls();
            }
        }

        public bool UserPwdLocked { get; set; } //per device property

        public string UserPwd {
            get { return _userPwd; }
            set {
                _userPwd = value;
                RaisePropertyChanged(() => UserPwd);
                RaisePropertyChanged(() => IsGroupPasswordModified);
                RefreshUiControls();
            }
        }

        #endregion

        #region -------------------- DALI Addressing ---------------------

        /// <summary>
        /// Returns a fixed false, so the view hides this group while its toggles still keep their
        /// own state and group flag.
        /// </summary>
        public bool IsGroupDaliInterfaceVisible {
            get {
                return false;
            }
        }

        public bool IsGroupDaliInterfaceModified {
            get { return UseGroupAddressOfDrivers || UseColorTempInfoOfDrivers; }
        }

        public bool UseGroupAddressOfDrivers {
            get { return _useGroupAddressOfDrivers; }
            set {
                _useGroupAddressOfDrivers = value;
                SelectActionItem(MucotaActionModel.ActionTypes.UseAddressOfDrivers, value);
                RaisePropertyChanged(() => UseGroupAddressOfDrivers);
                RaisePropertyChanged(() => IsGroupDaliInterfaceModified);
                RefreshUiControls();
            }
        }

        public bool UseGroupAddressOfDriversLocked { get; set; } //per device property

        public bool UseColorTempInfoOfDrivers {
            get { return _useColorTempInfoOfDrivers; }
            set {
                _useColorTempInfoOfDrivers = value;
                SelectActionItem(MucotaActionModel.ActionTypes.UseColorTempInfoOfDrivers, value);
                RaisePropertyChanged(() => UseColorTempInfoOfDrivers);
                RaisePropertyChanged(() => IsGroupDaliInterfaceModified);
                RefreshUiControls();
            }
        }

        public bool UseColorTempInfoOfDriversLocked { get; set; } //per device property

        #endregion

        /// <summary>
        /// InitializeComponents runs first: it fills ActionsList and sets SelectedProfile, whose
        /// setter raises events and calls RefreshUiControls while ParentVm is still null.
        /// </summary>
        public MucotaPhActionsViewModel()
        {
            InitializeComponents();

            _fwUpgradeEnabled = false;
            _enableProfileUpload = false;
            _adminPwdEnabled = false;
            _userPwdEnabled = false;

            RefreshUiControls();
        }

        /// <summary>
        /// Returns a completed true so whatever awaits OnSelect continues at once; the selection is
        /// applied synchronously through the SelectedProfile setter.
        /// </summary>
        private Task<bool> OnSelectProfileUIAsync()
        {
            SelectedProfile = _selectConfigurationViewModelParameters.SelectedProfile;
            return Task.FromResult(true);
        }

        #region -------------------- Commands ------------------
        /// <summary>
        /// Created lazily on first read and cached, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand SelectConfigurationCommand {
            get { return _selectConfigurationCommand ?? (_selectConfigurationCommand = new Command(SelectConfiguration)); }
        }

        #endregion

        /// <summary>
        /// New entries start unselected and are appended, so list order is call order; ActionVM
        /// receives null as its constructor argument.
        /// </summary>
        private void AddAction(int priority, MucotaActionModel.ActionTypes actionType)
        {
            ActionsList.Add(new ActionVM(null) {
                Priority = priority,
                ActionType = actionType,
                IsSelected = false
            });
        }

        private void InitializeComponents()
        {
            // The priority numbers follow the call order, so ActionsList is already sorted by
            // priority: factory reset first, clock sync last.
            AddAction(00, MucotaActionModel.ActionTypes.ResetToFactoryDefault);
            AddAction(01, MucotaActionModel.ActionTypes.SetAdminPassword);
            AddAction(02, MucotaActionModel.ActionTypes.SetUserPassword);
            AddAction(03, MucotaActionModel.ActionTypes.UpgradeFw);
            AddAction(04, MucotaActionModel.ActionTypes.UploadConfigurations);
            AddAction(05, MucotaActionModel.ActionTypes.SynchronizeRTC);

     
            // A SingleOffice profile at version 1.0.0 is the default; its Name and Description
            // label the list item.
            var DefaultConfiguration = new Configuration();
            DefaultConfiguration.SetProfile(ProfileType.SingleOffice, new Version(1, 0, 0));
            SelectedProfile = new ProfileListItemViewModel(DefaultConfiguration, DefaultConfiguration.Name, DefaultConfiguration.Description);
            
        }

        /// <summary>
        /// Called after every toggle so bindings re-read the freshly built SelectedActions list and
        /// its count; the parent refresh is skipped while ParentVm is unset, as during
        /// construction.
        /// </summary>
        private void RefreshUiControls()
        {
            RaisePropertyChanged(() => SelectedActions);
            RaisePropertyChanged(() => SelectedActionsCounter);
            ParentVm?.RefreshUiControls();
        }

        private void SelectConfiguration()
        {
            // Lists all profiles without filtering by controller type and hides the current
            // configuration; the parameter is stored in a field before the screen is shown so the
            // OnSelect callback can reach it.
            _selectConfigurationViewModelParameters = new MucotaSelectConfigurationViewModel.Parameter(isModal:true) {
                IsCurrentConfigurationShown = false,
                Title = AppResources.Profiles,


                OnSelect = OnSelectProfileUIAsync,
                ControllerType = ControllerTypes.Unknown,
                FilterByControllerType = false
            };

           
            this.ShowModalViewModel<MucotaSelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        /// <summary>
        /// Takes the first entry with this action type; if ActionsList has no such entry nothing
        /// changes, so a toggle for an unlisted type only updates its own field and group flag.
        /// </summary>
        private void SelectActionItem(MucotaActionModel.ActionTypes actionType, bool value)
        {
            ActionVM item = ActionsList.FirstOrDefault(x => x.ActionType == actionType);
            if (item != null) item.IsSelected = value;
        }

    }
}
