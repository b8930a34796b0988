/*
 * Wraps one field actuator for a list row, exposing its label, its DALI type text, its group and
 * its new/selected flags, and raising change notifications for the properties that depend on each.
 * Tapping the group button cycles the group locally and records this device as the pending request
 * on the controller's shared DeviceGroup. It then restarts a two-second one-shot timer, and only
 * when that timer fires is the group sent to the controller. The group the controller reports back
 * then replaces the local value.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.EcgList
{
    public class EcgListItemViewModel : ConnectionBaseViewModel
    {
           
        private IFieldActuator _ecg;

        public IFieldActuator Ecg
        {
            get { return _ecg; }
            set
            {
                _ecg = value;
                RaisePropertyChanged(() => Ecg);
            }
        }

        /// <summary>
        /// Ids are zero-based, so Id 0 marked new shows as "ECG 1 *".
        /// </summary>
        public string EcgName => "ECG " + (Ecg.Id + 1) + (Ecg.IsNew ? " *" : ""); 

        public string EcgDescription => "DALI Type " + ActToNr(Ecg.Type) 
                                        + " - " + TextConverters.ActuatorTypeToDisplayedName(Ecg.Type);

        private string ActToNr(ActuatorType at)
        {
            if (at == ActuatorType.Unknown)
            {
                return "-";
            }
            // Any known type is shown as its underlying byte value; only Unknown shows "-".
            return ((byte)at).ToString();
        }

        public int GroupId
        {
            get => (int)Ecg.GroupId;
            set
            {
                Ecg.GroupId = (GroupIdType)value;
                RaisePropertyChanged(() => GroupId);
                RaisePropertyChanged(() => EcgIsNew);
            }
        }

        /// <summary>
        /// Asks the controller's DeviceGroup, which is shared by every row, whether this id is
        /// free; UpdateProperty re-raises this when that group signals a change.
        /// </summary>
        public bool GroupIdButtonEnabled => ActiveController.DeviceGroup.IsFree(Ecg.Id);

        public bool EcgIsNew
        {
            get
            {
                return Ecg.IsNew;
            }

            set
            {
                if (value != Ecg.IsNew)
                {
                    Ecg.IsNew = value;
                    RaisePropertyChanged(() => EcgIsNew);
                    // EcgName carries the " *" marker, so it must be refreshed with the flag.
                    RaisePropertyChanged(() => EcgName);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return Ecg.IsSelected;
            }

            set
            {
                if (value != Ecg.IsSelected)
                {
                    Ecg.IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
                // Raised even when the selection did not change.
                RaisePropertyChanged(() => EcgIsNew);
            }
        }

        public EcgListItemViewModel(IFieldActuator ecg)
        {
            _ecg = new DaliActuator();
            Ecg = ecg;
        }

        private ICommand _addDeviceToNextGroupCommand;
        public ICommand AddDeviceToNextGroupCommand => _addDeviceToNextGroupCommand ?? (_addDeviceToNextGroupCommand = new Command(AddDeviceToNextGroup));

        private System.Threading.Timer _timer = null;

        private async void AddDeviceToNextGroup()
        {
            if (GroupIdButtonEnabled)
            {
                ActiveController.DeviceGroup.GroupRequest = Ecg.Id;

                // The first tap on a new device only clears its new flag and keeps its group;
                // later taps advance the group.
                if(EcgIsNew)
                {
                    EcgIsNew = false;
                    await RaisePropertyChanged(() => EcgIsNew); 
                }
                else
                {
                    IncreaseGroupId();
                }

                _timer?.Dispose();
                // A period of Infinite makes the timer fire once after 2000 ms; disposing the
                // previous timer first means a burst of taps sends only the last chosen group.
                _timer = new System.Threading.Timer(AddDeviceToNextGroup_TimerCallback, null, 2000, System.Threading.Timeout.Infinite);
            }
        }

        private void IncreaseGroupId()
        {
            // Cycles 1 to 4: from 4, 5 >= 5 gives 1; from 0 (or any lower value) the result is 1;
            // from 2 it becomes 3.
            if (GroupId + 1 >= 5)
            {
                GroupId = 1; 
            }
            else
            {
                GroupId++; 
            }
        }

        /// <summary>
        /// Runs on a timer thread, not from the command.
        /// </summary>
        private async void AddDeviceToNextGroup_TimerCallback(object state)
        {
            bool actionOk = false;
            var newSmIdType = GroupIdType.NoGroup;

            UserDialogs.ShowLoading(AppResources.PleaseWait);
            (actionOk, newSmIdType) = await ActiveController.GroupsManager.AddDeviceToGroupAsync(Ecg.Id, (GroupIdType)GroupId);
            if (!actionOk)
            {
                UserDialogs.Alert(string.Format(AppResources.Grouping_GroupSettingFailed, GroupId, EcgName));
            }
            // Applied whether or not the call succeeded, so the row shows the group the controller
            // returned.
            GroupId = (int)newSmIdType;
            // Clears the request recorded by AddDeviceToNextGroup.
            ActiveController.DeviceGroup.GroupRequest_Reset();
            UserDialogs.HideLoading();
        }

        /// <summary>
        /// Called by the list view model for every row when DeviceGroup raises ChangeRequest.
        /// </summary>
        public void UpdateProperty()
        {
            RaisePropertyChanged(() => GroupIdButtonEnabled);
            RaisePropertyChanged(() => EcgIsNew);
        }
    }
}
