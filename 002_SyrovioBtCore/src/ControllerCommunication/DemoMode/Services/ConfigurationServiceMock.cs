/*
 * Builds the demo-mode configuration GATT service under the Configuration UUID, exposing three
 * property characteristic mocks and one plain notification characteristic.
 */
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class ConfigurationServiceMock : ServiceMock
    {
        public ConfigurationServiceMock(ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Service.Configuration, "ConfigurationService", true)
        {
            // The three property mocks are built over the same ControllerDataMock instance, so any
            // state they keep there is shared with every other mock given that instance. The
            // notification entry is a bare CharacteristicMock with no controller data attached.
            Characteristics = new List<ICharacteristic>
                                  {
                                      // Property Short (64 bytes)
                                      new PropertyShortCharacteristicMock(controllerData),
                                      // Property Medium  (128bytes)
                                      new PropertyMediumCharacteristicMock(controllerData),
                                      // Property Long (256 bytes)
                                      new PropertyLongCharacteristicMock(controllerData),
                                      //  Property Notification
                                      new CharacteristicMock(UuidRegistry.Gatt.Characteristic.PropertyNotification, "NotificationCharacteristic", true, true, true)
                                  };
        }
    }
}
