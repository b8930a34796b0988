/*
 * Maps the levels characteristic to LevelsData as a 4-byte record: light level, a flag byte whose
 * bit 0 is ChangeTw, and a 16-bit TwLevel at offsets 2–3 in host byte order.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class LevelCharacteristicHandler : GenericCharacteristicHandler<LevelsData>
    {
        public LevelCharacteristicHandler(IDevice bleDevice, ControllerType controllerType, Action<LevelsData> notificationCallback)
            : base(bleDevice, UuidRegistry.Gatt.Service.LevelsService,
                  UuidRegistry.Gatt.Characteristic.LevelsCharacteristic,
                  notificationCallback)
        {
        }

        public override LevelsData Getter(byte[] bytes)
        {
            // On a little-endian host, {50, 1, 0x10, 0x27} gives LightLevel 50, ChangeTw true and
            // TwLevel 10000. Fewer than 4 bytes throws.
            return new LevelsData
            {
                LightLevel = bytes[0],
                ChangeTw = bytes[1].IsBitSet(0),
                TwLevel = BitConverter.ToUInt16(bytes, 2),
            };
        }

        public override byte[] Setter(LevelsData levelsDate)
        {
            var twBytes = BitConverter.GetBytes(levelsDate.TwLevel);
            // The whole flag byte is written as 1 or 0, so any other bits in it are sent as zero.
            return new[] { levelsDate.LightLevel, (byte) (levelsDate.ChangeTw ? 1 : 0), twBytes[0], twBytes[1] };
        }
    }


    public class LevelsData
    {
        public byte LightLevel { get; set; }
        public ushort TwLevel { get; set; }
        public bool ChangeTw { get; set; }
        /// <summary>
        /// Getter and Setter neither read nor write this flag.
        /// </summary>
        public bool IsOn { get; set; }
    }
}
