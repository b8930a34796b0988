/*
 * Builds IBleController instances, either around a discovered BLE device or, for demo mode, around
 * a mock device of the requested controller type with some live-data parameters preset.
 */
using System;
using Syrovio.Xamarin.Core.Contracts;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;
using Syrovio.Xamarin.Core.ControllerCommunication.DemoMode.Devices;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
  public class BleControllerFactory : IBleControllerFactory
  {
    /// <summary>
    /// Known controller info is applied only when given; with null the controller is returned as
    /// built from the device alone.
    /// </summary>
    public IBleController CreateController(IDevice device, ControllerInfo knownControllerInfo)
    {
      var controller = new BleController(device);

      if (knownControllerInfo != null)
        controller.SetControllerInfo(knownControllerInfo);

      return controller;
    }

    /// <summary>
    /// Create a demo/fake controller for demoMode
    /// </summary>
    /// <param name="controllerType">The type of controller to create</param>
    /// <returns>IBleController</returns>
    public IBleController CreateFakeController(ControllerType controllerType)
    {
      // using the nuber 10 for all paramters to distinguish mock controllers from "real" ones
      var serialNumber = 0;
      // This random value is always replaced below or the method throws. Each type gets a fixed
      // Guid differing only in its last byte (10, 20, 30, 40), so a demo controller of a given
      // type has the same id on every call.
      Guid id = Guid.NewGuid();
      var controllerState = ControllerMock.ControllerInfoStates.IsFactoryNew;
      IDevice device;
      switch (controllerType)
      {
        case ControllerType.Dali:
          id = new Guid(10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
          device = new EsmdControllerMock(controllerState, AppResources.SyrovioBTDaliNameShort, id, serialNumber);
          break;
        case ControllerType.Switch:
          id = new Guid(10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 20);
          device = new EsmsControllerMock(controllerState, AppResources.SyrovioBTSwitchNameShort, id, serialNumber);
          break;
        case ControllerType.DaliBt:
          id = new Guid(10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 30);
          device = new DaliBtDeviceMock(controllerState, AppResources.DaliBt, id, serialNumber);
          break;
        case ControllerType.DaliEcoBt:
          id = new Guid(10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 40);
          device = new DaliEcoBtDeviceMock(controllerState, AppResources.DaliEcoBt, id, serialNumber);
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, "Invalid SYROVIO BLE Controller type");
      }

      // Fake controllers use the same BleController class as real ones, so only the mock device
      // passed in distinguishes them.
      var controller = new BleController(device);
      // TwPresent is Yes only for the DaliBt and DaliEcoBt types and No for Dali and Switch, while
      // every fake controller reports a light sensor.
      controller.LiveData.GetParameter(x => x.TwPresent).Value = controllerType == ControllerType.DaliEcoBt || controllerType == ControllerType.DaliBt ? TwPresent.Yes : TwPresent.No;

      controller.LiveData.GetParameter(x => x.LightSensorPresent).Value = LightSensorPresent.Yes;

      return controller;
    }
  }
}
