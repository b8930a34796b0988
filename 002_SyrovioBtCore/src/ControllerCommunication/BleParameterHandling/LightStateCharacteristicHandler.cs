/*
 * Encodes and decodes the light-command characteristic, either as a one-byte state or as a
 * four-byte extended command with version, command type and address. Getter picks the layout from
 * the length of the received frame. Setter picks it from two settings: the fully-implemented flag
 * given at construction and the controller's grouping support.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    using global::Syrovio.Bt.Core.Contracts;
    using global::Syrovio.Bt.Core.Models.Enums;
    using Plugin.BLE.Abstractions.Contracts;
    using System;

    public class LightStateCharacteristicHandler : GenericCharacteristicHandler<LightCommandExtended>
    {
        private readonly IBleController _bleController;
        /// <summary>
        /// When true, the four-byte form is always sent, whatever grouping support reports.
        /// </summary>
        private bool _isLightCommandFullyImplemented;

        public LightStateCharacteristicHandler(
            IBleController bleController,
            bool isNewServiceCharacteristicsBT,
            bool isLightCommandFullyImplemented,
            Action<LightCommandExtended> notificationCallback = null) : base(
                bleController.BleDevice,
                UuidRegistry.Gatt.Service.GetLightServiceUuid(bleController.Type, isNewServiceCharacteristicsBT),
                UuidRegistry.Gatt.Characteristic.LightCommand,
                notificationCallback)
        {
            _bleController = bleController;
            _isLightCommandFullyImplemented = isLightCommandFullyImplemented;
        }

        public override LightCommandExtended Getter(byte[] data)
        {
            // Short frames carry only the state, so version, command type and address keep their
            // defaults. An empty array throws on data[0].
            if (data.Length < 4)
            {
                return new LightCommandExtended() { LightState = (LightState)data[0] };
            }

            return new LightCommandExtended()
            {
                LightState = (LightState)data[0],
                LightVersion = (LightVersions)data[1],
                CmdType = (FieldDeviceCmdType)data[2],
                Address = data[3],
            };
        }

        /// <summary>
        /// Both four-byte branches write version 1 and ignore value.LightVersion. If the flag is
        /// false and grouping is unsupported, the state goes out as one byte and the command type
        /// and address are dropped.
        /// </summary>
        public override byte[] Setter(LightCommandExtended value)
        {
            if (_isLightCommandFullyImplemented == true)
            {
                return 
                    new[]
                    {
                        (byte)value.LightState,
                        (byte)1,                    // to make life easier, only the new commands are used
                        (byte)value.CmdType,
                        (byte)value.Address
                    };
            }
            else
            {
                // try mesh address behaviour
                if (_bleController.IsGroupingSupported == true)
                {
                    return
                        new[]
                        {
                        (byte)value.LightState,
                        (byte)1,                    // to make life easier, only the new commands are used
                        (byte)value.CmdType,
                        (byte)value.Address
                        };
                }
            
                // like GAP
                    return new[] { (byte)value.LightState };
            }
        }
    }

    public class LightCommandExtended
    {
        public LightState LightState { get; set; }
        public LightVersions LightVersion { get; set; }
        public FieldDeviceCmdType CmdType { get; set; }
        public byte Address { get; set; }
    }
}
