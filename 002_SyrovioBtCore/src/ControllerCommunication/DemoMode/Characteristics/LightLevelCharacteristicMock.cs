namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Light Level (1 byte, percent 0..100); the light starts on at full level.
    /// </summary>
    public class LightLevelCharacteristicMock : CharacteristicMock
    {
        public const byte MaxLevel = 100;

        public LightLevelCharacteristicMock() :
            base(UuidRegistry.Gatt.Characteristic.LightLevel, "LightLevelCharacteristic",
                isReadable: true,
                isWritable: true,
                isIndicateable: true,
                value: new[] { MaxLevel })
        {
        }
    }
}
