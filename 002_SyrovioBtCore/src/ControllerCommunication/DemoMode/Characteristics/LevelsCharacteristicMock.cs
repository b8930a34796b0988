using System;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Light Level and Colour Temperature (7 bytes): level, change-TW flag, TW level (2 bytes), version,
    /// command type, address. A write sets the controller's level unless it is 255, and its TW level unless it is
    /// 65535, the values the app's writers send for "keep" (the change-TW flag does not decide).
    /// </summary>
    public class LevelsCharacteristicMock : CharacteristicMock
    {
        private const byte KeepLevel = 255;
        private const ushort KeepTwLevel = 65535;

        private readonly ControllerDataMock _controllerData;

        public LevelsCharacteristicMock(ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Characteristic.LightLevelColourTemp, "LevelsCharacteristic",
                isReadable: true,
                isWritable: true,
                isIndicateable: true,
                value: new byte[7])
        {
            _controllerData = controllerData;
            Value[0] = controllerData.LightLevel;
            BitConverter.GetBytes(controllerData.TwLevel).CopyTo(Value, 2);
        }

        public override void Write(byte[] data)
        {
            var level = Value[0];
            var twLevel = new[] { Value[2], Value[3] };
            WriteOver(data);
            if (Value[0] == KeepLevel)
            {
                Value[0] = level;
            }

            if (BitConverter.ToUInt16(Value, 2) == KeepTwLevel)
            {
                Value[2] = twLevel[0];
                Value[3] = twLevel[1];
            }

            _controllerData.LightLevel = Value[0];
            _controllerData.TwLevel = BitConverter.ToUInt16(Value, 2);
        }
    }
}
