/*
 * Builds the demo-mode light level service, resolving its UUID from the controller type with the
 * new-service flag set, and holding a light level mock and a light state mock.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class LightLevelServiceMock : ServiceMock
    {
        /// <summary>
        /// Because the flag is true, Dali types resolve to Light and LuxEyeSwitch to LightSwitch.
        /// Unknown makes GetLightServiceUuid throw ArgumentOutOfRangeException, so construction
        /// fails.
        /// </summary>
        public LightLevelServiceMock(ControllerTypes controllerType, ControllerDataMock controllerDataMock) :
            base(UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType, true), "LightLevelService", true)
        {
            Characteristics = new List<ICharacteristic>
                                  {
                                      // Light Level Uint Part
                                      new LightLevelCharacteristicMock(),
                                      // Light Level Byte
                                      new LightStateCharacteristicMock(controllerDataMock)
                                  };
        }
    }
}
