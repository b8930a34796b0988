/*
 * Builds the demo-mode light service, pairing a light state mock and a levels mock over one
 * ControllerDataMock.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class LightServiceMock : ServiceMock
    {
        /// <summary>
        /// The UUID is always Light regardless of controllerType, unlike LightLevelServiceMock, so
        /// even a LuxEyeSwitch demo device gets Light here.
        /// </summary>
        public LightServiceMock(ControllerTypes controllerType, ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Service.Light, "LightService", true)
        {
            Characteristics = new List<ICharacteristic>
                                  {
                                      // Light State
                                      new LightStateCharacteristicMock(controllerData),
                                      // Light Levels
                                      new LevelsCharacteristicMock(controllerData)
                                  };
        }
    }
}
