/*
 * Builds the demo-mode device identification service under the DeviceIdentification UUID, holding
 * the two identify characteristic mocks.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class DeviceIdentificationServiceMock : ServiceMock
    {
        public DeviceIdentificationServiceMock() :
            base(UuidRegistry.Gatt.Service.DeviceIdentification, "IdentifyControllerService", true)
        {
            // Unlike the light and configuration demo services, neither identify mock is handed a
            // ControllerDataMock here.
            Characteristics = new List<ICharacteristic>
                                  {
                                      // Identify (1byte)
                                      new IdentifyCharacteristicMock(),
                                      // Identify v2 (20 bytes string)
                                      new IdentifyV2CharacteristicMock()
                                  };
        }
    }
}
