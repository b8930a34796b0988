/*
 * Drives identification of single or all field devices through a four-byte IdentifyV2
 * characteristic. The start and stop methods check their arguments, build an IdentifyV2data record
 * and hand it to the base SetAsync, which queues the write. Setter and Getter map that record to
 * and from the four bytes in the same order.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    using System;
    using global::Syrovio.Bt.Core.Models;
    using global::Syrovio.Bt.Core.Models.Enums;
    using System.Threading.Tasks;

    public class IdentifyV2CharacteristicHandler : GenericCharacteristicHandler<IdentifyV2data>
    {
        private ControllerTypes _controllerType;

        public IdentifyV2CharacteristicHandler(IDevice bleDevice, ControllerTypes controllerType, Action<IdentifyV2data> notificationCallback = null) :
            base(bleDevice, UuidRegistry.Gatt.Service.DeviceIdentification, UuidRegistry.Gatt.Characteristic.IdentifyDeviceV2, notificationCallback)
        {
            _controllerType = controllerType;
        }

        public async Task<bool> StartFieldDeviceAsync(FieldDeviceType devType, byte fieldDeviceAddress, byte identifyTimeSec)
        {
            // The address must be 0 to 63 and the device type below Unknown; otherwise the
            // exception is thrown before anything is queued.
            if ((devType >= FieldDeviceType.Unknown) || (fieldDeviceAddress >= 64))
                throw new ArgumentOutOfRangeException();

            // Example: an InputDevice at address 5 for 10 seconds is sent as Unicast, 5, 10,
            // InputDevice. Any other valid type selects the Luminaire field.
            return await SetAsync(new IdentifyV2data()
            {
                CmdType = FieldDeviceCmdType.Unicast,
                Address = fieldDeviceAddress,
                IdentificationTime = identifyTimeSec,
                IdentificationField = (devType == FieldDeviceType.InputDevice) ? IdentifyFields.InputDevice : IdentifyFields.Luminaire
            });
        }

        public async Task<bool> StopFieldDeviceAsync(byte fieldDeviceAddress)
        {
            if (fieldDeviceAddress >= 64)
                throw new ArgumentOutOfRangeException();

            // Stopping one device is a unicast write with time 0 and field None.
            return await SetAsync(new IdentifyV2data()
            {
                CmdType = FieldDeviceCmdType.Unicast,
                Address = fieldDeviceAddress,
                IdentificationTime = 0,
                IdentificationField = IdentifyFields.None
            });
        }

        public async Task<bool> StopAllFieldDevicesAsync()
        {
            // A broadcast reaches every device, so the address is sent as 0 and nothing is
            // range-checked.
            return await SetAsync(new IdentifyV2data()
            {
                CmdType = FieldDeviceCmdType.Broadcast,
                Address = 0,
                IdentificationTime = 0,
                IdentificationField = IdentifyFields.None
            });
        }

        /// <summary>
        /// Expects at least four bytes, and the cast values are not range-checked.
        /// </summary>
        public override IdentifyV2data Getter(byte[] bytes)
        {
            return new IdentifyV2data()
            {
                CmdType = (FieldDeviceCmdType)bytes[0],
                Address = bytes[1],
                IdentificationTime = bytes[2],
                IdentificationField = (IdentifyFields)bytes[3]
            };
        }

        /// <summary>
        /// The byte order is command type, address, time in seconds and identification field,
        /// matching Getter.
        /// </summary>
        public override byte[] Setter(IdentifyV2data value)
        {
            return new byte[]
            {
                (byte)value.CmdType,
                value.Address,
                value.IdentificationTime,
                (byte)value.IdentificationField
            };
        }
    }

    public class IdentifyV2data
    {
        public FieldDeviceCmdType CmdType { get; set; }
        public byte Address { get; set; }
        public byte IdentificationTime { get; set; }
        public IdentifyFields IdentificationField { get; set; }
    }
}
