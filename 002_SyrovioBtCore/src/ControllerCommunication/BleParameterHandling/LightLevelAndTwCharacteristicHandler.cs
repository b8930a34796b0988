/*
 * Encodes and decodes the light-level and tunable-white characteristic. It uses a four-byte
 * layout, or a seven-byte layout with addressing when the controller reports grouping support.
 * LevelsData is the value passed in both directions, and its equality covers every property, so
 * two payloads are equal only when level, white level, flags and addressing all match.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Text;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    public class LevelCharacteristicHandler : GenericCharacteristicHandler<LevelsData>
    {
        private readonly IBleController _bleController;

        public LevelCharacteristicHandler(IBleController bleController, Action<LevelsData> notificationCallback)
            : base(bleController.BleDevice, UuidRegistry.Gatt.Service.Light, UuidRegistry.Gatt.Characteristic.LightLevelColourTemp, notificationCallback)
        {
            _bleController = bleController;
        }

        /// <summary>
        /// The layout is chosen on each call from the controller's IsGroupingSupported, so that
        /// flag must match the frames the device actually sends.
        /// </summary>
        public override LevelsData Getter(byte[] bytes)
        {
            // For Extended Mode A4
            if (_bleController.IsGroupingSupported == true)
            {
                // Bytes 5 and 6 hold the command type and group. Decoding them is delegated so
                // that out-of-range types become Invalid.
                CharacteristicPayloadBuilder.SanitizeAddressBytes(bytes, out var _cmdType, out var _address);

                // Only bit 0 of byte 1 is read as the change flag. TwLevel comes from bytes 2 and
                // 3 in the host's byte order, the same order Setter writes.
                return new LevelsData()
                {
                    LightLevel = bytes[0],
                    ChangeTw = bytes[1].IsBitSet(0),
                    TwLevel = BitConverter.ToUInt16(bytes, 2),
                    CmdType = _cmdType,
                    Address = _address,
                };


            }
            else
            {
                // Without grouping the frame carries no addressing, so the result is marked
                // Broadcast with address 0.
                return new LevelsData()
                {
                    LightLevel = bytes[0],
                    ChangeTw = bytes[1].IsBitSet(0),
                    TwLevel = BitConverter.ToUInt16(bytes, 2),
                    CmdType = FieldDeviceCmdType.Broadcast,
                    Address = 0,

                };
            }
        }

        public override byte[] Setter(LevelsData levelsDate)
        {
            // Example on a little-endian host: TwLevel 3000 (0x0BB8) gives B8 0B, so level 200
            // with ChangeTw set becomes C8 01 B8 0B.
            var bytes = BitConverter.GetBytes(levelsDate.TwLevel);

            // For Extended Mode A4
            if (_bleController.IsGroupingSupported == true)
            {
                // In the grouped layout byte 4 is always 1, followed by the command type and
                // address at bytes 5 and 6, which is where Getter reads them back.
                var data = new[]
                {
                    levelsDate.LightLevel,
                    (byte)(levelsDate.ChangeTw ? 1 : 0),
                    bytes[0],
                    bytes[1],
                    (byte)1,
                    (byte)levelsDate.CmdType,
                    (byte)levelsDate.Address,
                };

                return data;
            }
            else
            {
                var data = new[]
                {
                    levelsDate.LightLevel,
                    (byte)(levelsDate.ChangeTw ? 1 : 0),
                    bytes[0],
                    bytes[1]
                };

                return data; 
            }
        }
    }

    public class LevelsData
    {
        public byte LightLevel { get; set; }
        public ushort TwLevel { get; set; }
        public bool ChangeTw { get; set; }
        /// <summary>
        /// IsOn exists only in memory: neither Setter nor Getter maps it to a byte.
        /// </summary>
        public bool IsOn { get; set; }

        public FieldDeviceCmdType CmdType { get; set; }
        public byte Address { get; set; }

        /// <summary>
        /// Returns false for null or for an object of another type; otherwise all six properties
        /// must match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            LevelsData value = obj as LevelsData;

            if (value == null)
            {
                return false;
            }

            if (ChangeTw != value.ChangeTw)
            {
                return false;
            }

            if (IsOn != value.IsOn)
            {
                return false;
            }
  
            if (LightLevel != value.LightLevel)
            {
                return false;
            }

            if (TwLevel != value.TwLevel)
            {
                return false;
            }

            if (Address != value.Address)
            {
                return false;
            }

            if (CmdType != value.CmdType)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing. Every
            // property mixed in here is also compared in Equals, so equal objects get equal
            // hashes.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + LightLevel.GetHashCode();
                hash = hash * 31 + TwLevel.GetHashCode();
                hash = hash * 31 + ChangeTw.GetHashCode();
                hash = hash * 31 + IsOn.GetHashCode();
                hash = hash * 31 + CmdType.GetHashCode();
                hash = hash * 31 + Address.GetHashCode();
                return hash;
            }
        }
    }
}
