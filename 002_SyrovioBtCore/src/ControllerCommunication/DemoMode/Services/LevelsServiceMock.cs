/*
 * Builds a demo-mode service under the fixed Light UUID holding only the levels mock, backed by
 * the given ControllerDataMock. LightServiceMock uses the same UUID and adds a light state mock.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Plugin.BLE.Abstractions.Contracts;
using IService = Plugin.BLE.Abstractions.Contracts.IService;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class LevelsServiceMock : ServiceMock
    {
        public LevelsServiceMock(ControllerTypes controllerType, ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Service.Light, "LevelsService", true)
        {
            Characteristics = new List<ICharacteristic>
            {
                // Light Levels
                new LevelsCharacteristicMock(controllerData)
            };
        }
    }
}
