namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Identify v2 (20 bytes): command type, address, identification time, identification field of a field device.
    /// </summary>
    public class IdentifyV2CharacteristicMock : CharacteristicMock
    {
        public IdentifyV2CharacteristicMock() :
            base(UuidRegistry.Gatt.Characteristic.IdentifyDeviceV2, "IdentifyV2Characteristic",
                isReadable: true,
                isWritable: true,
                isIndicateable: true,
                value: new byte[20])
        {
        }

        public override void Write(byte[] data)
        {
            WriteOver(data);
        }
    }
}
