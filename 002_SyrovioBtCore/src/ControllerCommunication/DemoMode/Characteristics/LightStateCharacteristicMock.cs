using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Light Command (4 bytes): light state (0 off, 1 on, 2 toggle), command version, command type, address.
    /// The controller mock carries the command out when it is written.
    /// </summary>
    public class LightStateCharacteristicMock : CharacteristicMock
    {
        public LightStateCharacteristicMock(ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Characteristic.LightCommand, "LightStateCharacteristic",
                isReadable: true,
                isWritable: true,
                isIndicateable: true,
                value: new byte[] { (byte)(controllerData.LightLevel != 0 ? 1 : 0), 1, 0, 0 })
        {
        }

        public override void Write(byte[] data)
        {
            WriteOver(data);
        }
    }
}
