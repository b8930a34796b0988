/*
 * Seeds the connected-devices properties of the simulated controller from its virtual actuators
 * and inputs, then serves reads and writes against that store. Init must run before the read and
 * write paths, which fetch the stored arrays through the characteristic mock; the grouping
 * switches and ballast group writes change those arrays in place. Addresses 0..63 are packed three
 * ways: a 64-bit mask, one capability byte per address split over four 16-byte properties, and a
 * 4-bit group per address split over two 16-byte properties. Reads and writes return false for ids
 * this topic does not handle.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics
{
    /// <summary>
    /// Connected devices topic of the simulated controller, built from its virtual devices: devices status
    /// (grouping state machine, counts), ECG address bitmask, ECG capabilities (actuator type per address,
    /// 0xFF none), group membership (4 bits per address), group names, input device capabilities
    /// (input channel type in the high nibble, device id in the low nibble). Enable/disable grouping mode switch the
    /// state machine; a ballast group write moves an ECG into a group.
    /// </summary>
    public static class ConnectedDevicesInfoMock
    {
        /// <summary>
        /// Topic that every property of this class is stored under.
        /// </summary>
        private static TopicIds _topicId = TopicIds.ConnectedDevicesInfo;

        /// <summary>
        /// Payload length of each capability and membership property: 4 × 16 capability bytes cover
        /// addresses 0..63, and two addresses per membership byte need only 2 × 16.
        /// </summary>
        private const int PackageSize = 16;
        /// <summary>
        /// Capability value for an address with no actuator; the capability table starts filled
        /// with it.
        /// </summary>
        private const byte NoDevice = 0xFF;

        public static void Init(ControllerDataMock ctrlData)
        {
            var devices = ctrlData.VirtualDevices;
            var actuators = devices.VirtualActuatorDevices.ToList();

            // The controller state starts as grouping not active; enable and disable grouping
            // writes later flip this same byte.
            var devicesStatus = new byte[DevicesStatus.PackageSize];
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.ControllerState] = (byte)ControllerStateMachine.GroupingNotActive;
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.EcgDevicesCount] = (byte)actuators.Count;
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.PbcDevicesCount] = CountInputDevices(ctrlData, InputChannelType.ButtonSwitchInput);
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.PsDevicesCount] = CountInputDevices(ctrlData, InputChannelType.MotionDetector);
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.LsDevicesCount] = CountInputDevices(ctrlData, InputChannelType.LightSensor);
            Set(ctrlData, ConnectedDevicesInfoPropertyIds.DevicesStatus, devicesStatus);

            ulong addresses = 0;
            var capabilities = Enumerable.Repeat(NoDevice, 4 * PackageSize).ToArray();
            var groupMembership = new byte[2 * PackageSize];
            foreach (var actuator in actuators)
            {
                // Bit n of the mask marks address n, so actuators at 0 and 5 give 0x21.
                addresses |= 1UL << actuator.Address;
                capabilities[actuator.Address] = (byte)actuator.ChannelType;
                // Even addresses use the low nibble and odd ones the high nibble of byte address /
                // 2: an actuator at 5 in group 3 sets byte 2 to 0x30, the same layout
                // SetBallastGroup edits.
                groupMembership[actuator.Address / 2] |= (byte)((actuator.Group & 0x0F) << ((actuator.Address % 2) * 4));
            }

            // The 8-byte mask comes in BitConverter's platform byte order and is padded with 8
            // zero bytes to 16.
            Set(ctrlData, ConnectedDevicesInfoPropertyIds.EcgsStatus, BitConverter.GetBytes(addresses).Concat(new byte[8]).ToArray());
            // The four capability properties have consecutive ids, so DeviceCapabilities1 + i gets
            // bytes 16i..16i+15; address 20 lands in DeviceCapabilities2 at byte 4.
            for (var i = 0; i < 4; i++)
            {
                Set(ctrlData, (ConnectedDevicesInfoPropertyIds)((byte)ConnectedDevicesInfoPropertyIds.DeviceCapabilities1 + i), capabilities.Skip(i * PackageSize).Take(PackageSize).ToArray());
            }

            // GroupMembership1 holds addresses 0..31 and GroupMembership2 addresses 32..63.
            Set(ctrlData, ConnectedDevicesInfoPropertyIds.GroupMembership1, groupMembership.Take(PackageSize).ToArray());
            Set(ctrlData, ConnectedDevicesInfoPropertyIds.GroupMembership2, groupMembership.Skip(PackageSize).ToArray());

            var inputCapabilities = new byte[4 * PackageSize];
            foreach (var input in devices.VirtualInputDevices)
            {
                // The modulo keeps any address inside the 64-byte table; two inputs on the same
                // slot leave only the later one.
                inputCapabilities[input.Address % inputCapabilities.Length] = InputCapability(input.ChannelType, input.DeviceId);
            }

            for (var i = 0; i < 4; i++)
            {
                Set(ctrlData, (ConnectedDevicesInfoPropertyIds)((byte)ConnectedDevicesInfoPropertyIds.InputDeviceCapabilities1 + i), inputCapabilities.Skip(i * PackageSize).Take(PackageSize).ToArray());
            }

            var integratedCapabilities = new byte[PackageSize];
            foreach (var input in devices.VirtualIntegratedInputs)
            {
                // Integrated inputs share one 16-byte property, so their addresses wrap modulo 16.
                integratedCapabilities[input.Address % PackageSize] = InputCapability(input.ChannelType, input.DeviceId);
            }

            Set(ctrlData, ConnectedDevicesInfoPropertyIds.IntegratedInputCapabilities, integratedCapabilities);
        }

        /// <summary>
        /// Ids up to IntegratedInputCapabilities are answered here; the property type does not
        /// change the result.
        /// </summary>
        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            return propertyId <= (byte)ConnectedDevicesInfoPropertyIds.IntegratedInputCapabilities;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            // Command ids are rejected before the range test, so a read of them fails even if
            // their id falls in the simulated range.
            switch ((ConnectedDevicesInfoPropertyIds)propertyId)
            {
                case ConnectedDevicesInfoPropertyIds.EnableGroupingMode:
                case ConnectedDevicesInfoPropertyIds.DisableGroupingMode:
                case ConnectedDevicesInfoPropertyIds.BallastGroup:
                    // commands: nothing to read
                    return false;
            }

            if (!IsSimulated(propertyId, charMock.PropertyType))
            {
                return false;
            }

            // Reads return whatever Init or a later write stored for the id.
            dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
            return true;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            switch ((ConnectedDevicesInfoPropertyIds)propertyId)
            {
                case ConnectedDevicesInfoPropertyIds.EnableGroupingMode:
                    SetStateMachine(charMock, ControllerStateMachine.GroupingActive);
                    return true;

                case ConnectedDevicesInfoPropertyIds.DisableGroupingMode:
                    SetStateMachine(charMock, ControllerStateMachine.GroupingNotActive);
                    return true;

                case ConnectedDevicesInfoPropertyIds.BallastGroup:
                    // The payload carries the address in byte 0 and the group in byte 1, so it
                    // needs at least two bytes; SetBallastGroup's result becomes the write result.
                    return SetBallastGroup(charMock, dataValue[0], dataValue[1]);
            }

            // Only group names, ids GroupNameId1Lsb through GroupNameId15Msb, are stored as
            // written.
            if (propertyId >= (byte)ConnectedDevicesInfoPropertyIds.GroupNameId1Lsb &&
                propertyId <= (byte)ConnectedDevicesInfoPropertyIds.GroupNameId15Msb)
            {
                charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                return true;
            }

            // status and capabilities are read-only
            return false;
        }

        /// <summary>
        /// Rewrites only the controller state byte, in place and with no Set call, so later reads
        /// see it only through the array the store already holds.
        /// </summary>
        private static void SetStateMachine(ConfigurationCharacteristicMock charMock, ControllerStateMachine state)
        {
            var devicesStatus = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)ConnectedDevicesInfoPropertyIds.DevicesStatus);
            devicesStatus[(int)DevicesStatus.MetaDataIndexes.ControllerState] = (byte)state;
        }

        /// <summary>
        /// Rejects addresses of 64 and above and groups at or past GroupIdType.Invalid with false
        /// and no change. Address 37 with group 3 picks GroupMembership2, byte (37 % 32) / 2 = 2
        /// and shift 4, so byte 2 keeps its low nibble and gets 3 in its high nibble, where Init
        /// would have put it.
        /// </summary>
        private static bool SetBallastGroup(ConfigurationCharacteristicMock charMock, byte address, byte group)
        {
            if (address >= 2 * 2 * PackageSize || group >= (byte)GroupIdType.Invalid)
            {
                return false;
            }

            var membershipId = address < 2 * PackageSize ? ConnectedDevicesInfoPropertyIds.GroupMembership1 : ConnectedDevicesInfoPropertyIds.GroupMembership2;
            var membership = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)membershipId);
            var index = (address % (2 * PackageSize)) / 2;
            var shift = (address % 2) * 4;
            membership[index] = (byte)((membership[index] & ~(0x0F << shift)) | (group << shift));
            return true;
        }

        /// <summary>
        /// Counts distinct device ids of the given channel type, so a device with several inputs of
        /// that type counts once; the cast keeps the low byte of the count.
        /// </summary>
        private static byte CountInputDevices(ControllerDataMock ctrlData, InputChannelType channelType)
        {
            return (byte)ctrlData.VirtualDevices.VirtualInputDevices
                .Where(x => x.ChannelType == channelType)
                .Select(x => x.DeviceId)
                .Distinct()
                .Count();
        }

        /// <summary>
        /// Puts the channel type in the high nibble and the low 4 bits of the device id in the low
        /// nibble: a type of 2 with device id 5 gives 0x25, and device id 18 gives 0x22.
        /// </summary>
        private static byte InputCapability(InputChannelType channelType, int deviceId)
        {
            return (byte)(((byte)channelType << 4) | (deviceId & 0x0F));
        }

        private static void Set(ControllerDataMock ctrlData, ConnectedDevicesInfoPropertyIds propertyId, byte[] data)
        {
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, data);
        }
    }
}
