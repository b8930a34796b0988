using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Models
{
    public class GroupManager
    {
        private FieldDeviceManager _ecgDevicesManager;
        private IParameterFactory _parameterFactory;
        private List<GroupName> _groupNamesParameterList;
        private BallastGroup _ecgGrouping;
        private readonly IBleController _activeController;

        public List<Group> GroupList { get; set; }

        public Group SelectedGroup => GroupList?.FirstOrDefault(x => x.IsSelected) ?? GroupList?[0];

        public GroupIdType SelectedGroupId => SelectedGroup?.Id ?? GroupIdType.GroupIdAll;

        /// <summary>
        /// Constructor GroupManager
        /// </summary>
        /// <param name="bleController">BLE controller object</param>
        /// <param name="fieldDeviceManager">Field Device Manager Object</param>
        /// <param name="parameterFactory">Factory of BLE parameters</param>
        public GroupManager(IBleController bleController, FieldDeviceManager fieldDeviceManager, IParameterFactory parameterFactory)
        {
            _ecgDevicesManager = fieldDeviceManager;
            _parameterFactory = parameterFactory;
            _activeController = bleController;

            GroupList = new List<Group>(5);
            _groupNamesParameterList = new List<GroupName>();

            _ecgGrouping = _parameterFactory.CreateBallastGroup();

            InitGroupsAndNameParameter();
        }

        /// <summary>
        /// Load de default group configuration
        /// </summary>
        private void InitGroupsAndNameParameter()
        {
            GroupList.Add(new Group
            {
                Id = GroupIdType.GroupIdAll,
                IsSelected = true,
                Name = TextConverters.GroupIdToDefaultName(GroupIdType.GroupIdAll),
                IsNameDefault = true
            });

            GroupIdType gp = GroupIdType.GroupId1;

            for (int i = 1; i < GroupList.Capacity; i++)
            {
                GroupList.Add(new Group
                {
                    Id = gp,
                    IsSelected = false,
                    Name = TextConverters.GroupIdToDefaultName(gp),
                    IsNameDefault = true
                });

                _groupNamesParameterList.Add(new GroupName(_parameterFactory, (ConnectedDevicesInfoPropertyIds)(11 + (i - 1) * 2)));

                gp++;
            }
        }

        /// <summary>
        /// Returns a list of active groups found in the devices list
        /// </summary>
        /// <returns></returns>
        public List<GroupIdType> GetActiveGroups()
        {
            var lstActiveGroups = new List<GroupIdType>();

            foreach (var actuator in _ecgDevicesManager.Actuators)
            {
                if (!lstActiveGroups.Any(x => x == actuator.GroupId))
                    lstActiveGroups.Add(actuator.GroupId);
            }

            lstActiveGroups.Sort();

            return lstActiveGroups;
        }

        public int GetActuatorCounter(GroupIdType groupId)
        {
            return _ecgDevicesManager.Actuators?.Count(x=> x.GroupId == groupId) ?? 0;
        }

        public int GetActuatorCounter(int groupId)
        {
            return GetActuatorCounter((GroupIdType)groupId);
        }

        /// <summary>
        /// Return true if there is at least one device for the specified group
        /// </summary>
        /// <param name="groupId">Group Id</param>
        /// <returns>True is group has at least one device</returns>
        public bool IsGroupActive(GroupIdType groupId)
        {
            return GetActuatorCounter(groupId) > 0;
        }

        /// <summary>
        /// Return true if there is at least one device for the specified group
        /// </summary>
        /// <param name="groupId">Group Id</param>
        /// <returns>True is group has at least one device</returns>
        public bool IsGroupActive(int groupId)
        {
            return IsGroupActive((GroupIdType)groupId);
        }

        /// <summary>
        /// Return true if the specified group is selected
        /// </summary>
        /// <param name="groupId">Id of the group to test</param>
        /// <returns>is selected</returns>
        public bool IsGroupSelected(GroupIdType groupId)
        {
            return (GroupList.FirstOrDefault(x => x.IsSelected)?.Id ?? GroupIdType.Invalid) == groupId;
        }

        /// <summary>
        /// Get group object associated with the specified group id
        /// </summary>
        /// <param name="id">Group Id</param>
        /// <returns>Group object</returns>
        public Group GetGroupById(GroupIdType id)
        {
            try
            {
                return GroupList?.First(x => x.Id == id);
            }
            catch (InvalidOperationException)
            {
                return new NullGroup();
            }
        }

        /// <summary>
        /// Unselect all groups
        /// </summary>
        public void UnselectAll()
        {
            for (int i = 0; i < GroupList.Capacity; i++)
            {
                GroupList[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Select a group by group id
        /// </summary>
        /// <param name="gtId">Group Id</param>
        public void Select(GroupIdType gtId)
        {
            UnselectAll();

            if (gtId == GroupIdType.Invalid || gtId == GroupIdType.NoGroup)
                gtId = GroupIdType.GroupIdAll;

            GroupList.First(x => x.Id == gtId).IsSelected = true;
        }

        /// <summary>
        /// Get the maximum color temperature of the active groups
        /// </summary>
        /// <returns>Color temperature</returns>
        public ushort GetActiveGroupsMaxColorTemperature()
        {
            ushort maxColorTemperature = 0;

            foreach (var groupId in GetActiveGroups())
            {
                ushort groupColorTemperature = GetGroupById(groupId).ColorTemperature;
                if (groupColorTemperature > maxColorTemperature)
                    maxColorTemperature = groupColorTemperature;
            }

            return maxColorTemperature;
        }

        /// <summary>
        /// Get the maximum light level of the active groups
        /// </summary>
        /// <returns>Light Level</returns>
        public byte GetActiveGroupsMaxLightLevel()
        {
            byte maxLightLevel = 0;

            foreach (var groupId in GetActiveGroups())
            {
                byte groupLightLevel = GetGroupById(groupId).LightLevel;
                if (groupLightLevel > maxLightLevel)
                    maxLightLevel = groupLightLevel;
            }

            return maxLightLevel;
        }

        /// <summary>
        /// Get the light level array of all groups
        /// </summary>
        /// <returns>Light Level array</returns>
        public byte[] GetGroupsLightLevel()
        {
            byte[] aLightLevel = new byte[4];

            for (GroupIdType gpId = GroupIdType.GroupId1; gpId <= GroupIdType.GroupId4; gpId++)
            {
                aLightLevel[(int)gpId - 1] = GroupList[(int)gpId].LightLevel;
            }

            return aLightLevel;
        }

        /// <summary>
        /// Get the Color Temperature array of all groups
        /// </summary>
        /// <returns>Color Temperature array</returns>
        public ushort[] GetGroupsColorTemperature()
        {
            ushort[] aColorTemperature = new ushort[4];

            for (GroupIdType gpId = GroupIdType.GroupId1; gpId <= GroupIdType.GroupId4; gpId++)
            {
                aColorTemperature[(int)gpId - 1] = GroupList[(int)gpId].ColorTemperature;
            }

            return aColorTemperature;
        }

        /// <summary>
        /// Update CommandType for all groups
        /// </summary>
        public void UpdateAllGroupsCommandType()
        {
            if (_ecgDevicesManager.HasDevices)
            {
                foreach (Group group in GroupList)
                {
                    UpdateGroupCommandType(group.Id);
                }
            }
        }

        /// <summary>
        /// Update CommandType for a specified group
        /// </summary>
        /// <param name="gpIdType">Group Id</param>
        public void UpdateGroupCommandType(GroupIdType gpIdType)
        {
            if (gpIdType != GroupIdType.Invalid || gpIdType != GroupIdType.NoGroup)
            {
                Group gp = GroupList.FirstOrDefault(x => x.Id == gpIdType);
                if (gp == null)
                    return;

                List<IFieldActuator> lst = (gpIdType != GroupIdType.GroupIdAll) ? _ecgDevicesManager.Actuators.Where(x => x.GroupId == gpIdType).ToList() : _ecgDevicesManager.Actuators.ToList();

                if (lst.Any(x => x.Type.GetCommandType(_activeController.HasAnyTunableWhiteBallast) == CommandsType.TunnableWhite))
                {
                    gp.CommandType = CommandsType.TunnableWhite;
                }
                else if (lst.Any(x => x.Type.GetCommandType(_activeController.HasAnyTunableWhiteBallast) == CommandsType.Dim))
                {
                    gp.CommandType = CommandsType.Dim;
                }
                else
                {
                    gp.CommandType = CommandsType.Switch;
                }
            }
        }

        /// <summary>
        /// Update group names given a gruop id 
        /// </summary>
        /// <param name="gpIdType">Group Id</param>
        /// <param name="forceLoad">Force load from control gear</param>
        public async Task UpdateName(GroupIdType gpIdType, bool forceLoad = false)
        {
            bool continueCheck = true;

            if (forceLoad)
                await _ecgDevicesManager.UpdateDevicesStatusAsync(true);

            Group gp = GroupList.First(x => x.Id == gpIdType);
            if (gp != null)
            {
                if (gpIdType == GroupIdType.GroupIdAll) //Reserving group number 0 
                {
                    gp.Name = TextConverters.GroupIdToDefaultName(GroupIdType.GroupIdAll);
                }
                else
                {
                    gp.Name = TextConverters.GroupIdToDefaultName(gpIdType);

                    if(Syrovio.IsUserApp){

                        continueCheck = false;
                        continueCheck = true;
                    }

                    if (Syrovio.IsAdminApp || continueCheck)
                    {
                        //params GroupId start on zero and we have to substract 1 to get the real group ID.
                        byte gid = (byte)(gpIdType - 1);
                        gp.IsNameDefault = _ecgDevicesManager.HasGroupDefaultName(gid);
                        //If group name has been set, request for group name only when required
                        if (!gp.IsNameDefault)
                        {
                            try
                            {
                                await _groupNamesParameterList.First(x => x.GroupId == gpIdType).GetGroupNameFromController(gpIdType, forceLoad);
                                gp.Name = _groupNamesParameterList.First(x => x.GroupId == gpIdType).Name;
                            }
                            catch (Exception Ex)
                            {
                                Logger.Current.Exception("Exception in Task UpdateName", Ex);
                            }
                        }
                    }

                    _activeController.UpdateGroupDataInConfiguration();
                }
            }
        }

        /// <summary>
        /// Update all groups name
        /// </summary>
        /// <param name="forceLoad">Force load from control gear</param>
        /// <returns>task</returns>
        public async Task UpdateAllNames(bool forceLoad = false)
        {
            GroupIdType gp = GroupIdType.GroupId1;
            while (gp < GroupIdType.Invalid)
            {
                await UpdateName(gp, forceLoad);
                gp++;
            }

            _activeController.UpdateGroupDataInConfiguration();
        }

        public async Task<bool> SetGroupNameAsync(GroupIdType gpIdType, string name)
        {
            bool retVal = false;

            if (gpIdType != GroupIdType.GroupIdAll)
            {
                retVal = await _groupNamesParameterList.First(x => x.GroupId == gpIdType).SetGroupName(gpIdType, name);
            }

            return retVal;
        }

        public async Task<(bool, GroupIdType)> AddDeviceToGroupAsync(int deviceId, GroupIdType groupId)
        {
            GroupIdType newGTid = GroupIdType.NoGroup;

            bool retVal = await _ecgGrouping.SetGroupIdAsync(deviceId, groupId);

            if (retVal)
            {
                await Task.Delay(500);

                await _ecgDevicesManager.GroupMembershipUpdateAsync(true);

                newGTid = _ecgDevicesManager.GetGroupId(deviceId);

                retVal = groupId == newGTid;

                if (retVal)
                {
                    await _activeController.EcgDevicesManager.UpdateEcgsStatusAsync(true);
                    UpdateAllGroupsCommandType();
                }
            }

            return (retVal, newGTid);
        }
    }
}
