using System;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Light Level and Colour Temperature (7 bytes): level, change-TW flag, TW level (2 bytes), version,
    /// command type, address. A write sets the controller's level, and its TW level when the change-TW flag is set.
    /// </summary>
    public class LevelsCharacteristicMock : CharacteristicMock
    {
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
            // without the change-TW flag the TW level stays as it is
            var twLevel = new[] { Value[2], Value[3] };
            WriteOver(data);
            if ((Value[1] & 0x01) == 0)
            {
                Value[2] = twLevel[0];
                Value[3] = twLevel[1];
            }

            _controllerData.LightLevel = Value[0];
            _controllerData.TwLevel = BitConverter.ToUInt16(Value, 2);
        }
    }
}
