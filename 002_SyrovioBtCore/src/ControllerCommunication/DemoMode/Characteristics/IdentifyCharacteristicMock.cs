/*
 * Simulates the one-byte identify characteristic in demo mode; a write just replaces the stored
 * byte.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Identify (1 byte): 1 starts the controller's blinking, 0 stops it.
    /// </summary>
    public class IdentifyCharacteristicMock : CharacteristicMock
    {
        /// <summary>
        /// Starts as one zero byte; readable and writable, without notifications.
        /// </summary>
        public IdentifyCharacteristicMock() :
            base(UuidRegistry.Gatt.Characteristic.IdentifyDevice, "IdentifyCharacteristic",
                isReadable: true,
                isWritable: true,
                isIndicateable: false,
                value: new byte[1])
        {
        }
    }
}
