/*
 * Keeps a controller's view of its connected field devices. Four parameter objects built over the
 * same parameter handler are refreshed over the link, and UpdateActuatorsList turns their data
 * into one DaliActuator per bit set in the 64-bit address bitmask. The list and counters reflect
 * fresh data only after the Update...Async calls finish. UpdateActuatorsListAsync loads all four
 * sources in order, rebuilds the list and then refreshes group command types through the
 * controller's GroupsManager.
 */
using System;
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Models
{
    using System.Threading.Tasks;
    using global::Syrovio.Bt.Core.Utils;

    public class FieldDeviceManager
    {
        private readonly IBleController _bleController;

        private DevicesStatus _devicesStatus;
        private EcgsStatus _ecgsStatus;
        private DeviceCapabilities _deviceCapabilities;
        private GroupMembership _groupMembership;

        public List<IFieldActuator> Actuators { get; set; }

        public ControllerStateMachine GroupingStateMachine { get { return _devicesStatus.StateMachine; } }

        public byte AddressingProgress { get { return _devicesStatus.AddressingProgress; } }

        public int AddressedDevicesCounter
        {
            get
            {
                // Takes the larger of two sources, the status count and the number of bits set in
                // the address bitmask. For example, a status count of 2 and a bitmask of 0b1011
                // (three bits) give 3.
                int deviceCounter = Math.Max(_devicesStatus.GetNumberOfAddressedDevices(),
                    BitUtils.BitCounter(_ecgsStatus.AddressesBitmask));
                return deviceCounter;
            }
        }
        
        public bool HasDevices => AddressedDevicesCounter > 0;

        public ulong AddressBitmask => _ecgsStatus.AddressesBitmask;

        public FieldDeviceManager(IPcsParameterHandler parameterHandler, IBleController bleController)
        {
            _bleController = bleController;

            // The parameter objects must exist before InitializeActuators runs, because it reads
            // HasDevices and with it both status objects. With the calls reversed those fields
            // would still be null.
            InitializePcsParameters(parameterHandler);
            InitializeActuators();
        }

        public async Task EnableGroupingMode()
        {
            await _bleController.SendCommandAsync(ConnectedDevicesInfoPropertyIds.EnableGroupingMode);
        }

        public async Task DisableGroupingMode()
        {
            await _bleController.SendCommandAsync(ConnectedDevicesInfoPropertyIds.DisableGroupingMode);
            // Waits one second after leaving grouping mode before forcing a full reload, so the
            // list is rebuilt from data read after the mode change.
            await Task.Delay(TimeSpan.FromSeconds(1));
            await UpdateActuatorsListAsync(true);
        }

        private void InitializePcsParameters(IPcsParameterHandler parameterHandler)
        {
            _devicesStatus = new DevicesStatus(parameterHandler);
            _ecgsStatus = new EcgsStatus(parameterHandler);
            _deviceCapabilities = new DeviceCapabilities(parameterHandler);
            _groupMembership = new GroupMembership(parameterHandler);
        }

        private void InitializeActuators(bool forceInitialization = false)
        {
            // Without force, an existing list is kept whenever devices are addressed.
            // UpdateActuatorsList always forces a fresh empty list, so entries are never added
            // twice.
            if (forceInitialization || !HasDevices)
            {
                this.Actuators = new List<IFieldActuator>();
            }
        }

        public bool HasGroupDefaultName(byte groupIdDefaultName)
        {
            return _devicesStatus.HasGroupDefaultName(groupIdDefaultName);
        }

        public Enums.GroupIdType GetGroupId(int deviceId)
        {
            return _groupMembership.GetGroupId(deviceId);
        }

        public async Task UpdateDevicesStatusAsync(bool forceLoad = false)
        {
            await _devicesStatus.GetParametersAsync(forceLoad);
        }

        public async Task UpdateGroupingStatusAsync(bool forceLoad = false)
        {
            await _devicesStatus.GetParametersAsync(forceLoad);
            await _ecgsStatus.GetParametersAsync(forceLoad);
        }

        public async Task UpdateEcgsStatusAsync(bool forceLoad = false)
        {
            await _ecgsStatus.GetParametersAsync(forceLoad);
        }

        public async Task UpdateActuatorsListAsync(bool forceLoad = false)
        {
            // Status, ECG status, capabilities and membership are all loaded before the list is
            // built from them.
            await _devicesStatus.GetParametersAsync(forceLoad);
            await _ecgsStatus.GetParametersAsync(forceLoad);
            await _deviceCapabilities.DeviceCapabilitiesUpdateAsync(forceLoad);
            await _groupMembership.GroupMembershipUpdateAsync(forceLoad);
            this.UpdateActuatorsList();
            // Runs after the rebuild, once group membership and capabilities are loaded.
            this._bleController.GroupsManager.UpdateAllGroupsCommandType();
        }

        public async Task GroupMembershipUpdateAsync(bool forceLoad = false)
        {
            await _groupMembership.GroupMembershipUpdateAsync(forceLoad);
        }

        public void UpdateActuatorsList()
        {
            this.InitializeActuators(true);
            // The bit index equals the device address, 0 to 63. For example, bitmask 0x5 (bits 0
            // and 2) yields actuators with Id 0 and 2. Each one gets its group, new flag and type
            // looked up, and all start unselected.
            for (int index = 0; index < 64; index++)
            {
                if (((_ecgsStatus.AddressesBitmask >> index) & 0x01) != 0)
                {
                    Enums.GroupIdType groupId = _groupMembership.GetGroupId(index);
                    bool deviceIsNew = _ecgsStatus.IsDeviceNew(index);
                    Enums.ActuatorType actuatorType = _deviceCapabilities.GetActuatorType(index);
                    var actuator = new DaliActuator() { Id = index, GroupId = groupId, IsSelected = false, IsNew = deviceIsNew, Type = actuatorType };

                    this.Actuators.Add(actuator);
                }
            }
        }
    }
}
