/*
 * Creates BLE controller objects, either around a real Plugin.BLE device or around a demo mock
 * chosen by controller type. Both paths build a BleController, give it controller info when some
 * is available, start a firmware-version read, and call PostConstructorInit last. For demo
 * controllers, the info is copied from the mock's own controller data, so the mock device must
 * exist before the info is built.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    /// <summary>
    /// Encapsulate and abstrct creation of a BleController and its dependend objects/services
    /// </summary>
    public class BleControllerFactory : IBleControllerFactory
    {
        /// <summary>
        /// Create an instance of a BleController and its dependend objects/services
        /// </summary>
        public async Task<IBleController> CreateController(IDevice device, ControllerInfo knownControllerInfo)
        {
            var bleController = new BleController(device);

            // A null knownControllerInfo skips SetControllerInfo, so the controller keeps whatever
            // info its constructor set up.
            if (knownControllerInfo != null)
            {
                bleController.SetControllerInfo(knownControllerInfo);
            }
            // Awaited here, so the firmware-version read completes, or throws out of this method,
            // before PostConstructorInit runs.
            await bleController.ControllerInfo.GetVersionParameter(set => set.FwVersion).GetAsync(true);

            bleController.PostConstructorInit();

            return bleController;
        }

        #region Create Demo Controller

        public IBleController CreateFakeController(ControllerTypes controllerType)
        {
            var bleController = new BleController(CreateBleDemoDevice(controllerType));

            // This cast assumes BleDevice returns the mock passed to the constructor; any other
            // device type would throw InvalidCastException.
            var controllerMock = (ControllerMock)bleController.BleDevice;
            controllerMock.InitializePropertiesDictionary();
            bleController.SetControllerInfo(CreateControllerInfoMock(bleController.BleDevice));
            // Unlike CreateController, this read is started but not awaited, so the method stays
            // synchronous and PostConstructorInit may run before the read finishes.
            var task = bleController.ControllerInfo.GetVersionParameter(set => set.FwVersion).GetAsync(true);
            bleController.PostConstructorInit();

            return bleController;
        }

        private IDevice CreateBleDemoDevice(ControllerTypes controllerType)
        {
            // Every demo device starts in the factory-new state, whatever type is requested.
            var controllerInfoState = ControllerMock.ControllerInfoStates.IsFactoryNew;

            IDevice device;

            switch (controllerType)
            {
                case ControllerTypes.LuxEyeDali:
                    device = new LuxEyeDaliControllerMock(controllerInfoState, AppResources.SyrovioLuxEyeDaliBtNameShort);
                    break;
                case ControllerTypes.LuxEyeSwitch:
                    device = new LuxEyeSwitchControllerMock(controllerInfoState, AppResources.SyrovioLuxEyeSwitchBtNameShort);
                    break;
                case ControllerTypes.DaliAcuBt:
                    device = new DaliAcuBtControllerMock(controllerInfoState, AppResources.SyrovioDaliAcuBtNameShort);
                    break;
                case ControllerTypes.DaliEcoBt:
                    device = new DaliEcoBtControllerMock(controllerInfoState, AppResources.SyrovioDaliEcoBtNameShort);
                    break;
                case ControllerTypes.DaliEcoRtcBt:
                    device = new DaliEcoRtcBtControllerMock(controllerInfoState, AppResources.SyrovioDaliEcoRtcBtNameShort);
                    break;
                // Any ControllerTypes value without a mock class lands here and throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, "Invalid SYROVIO BLE Controller type");
            }

            return device;
        }

        private ControllerInfo CreateControllerInfoMock(IDevice bleDevice)
        {
            // Requires a ControllerMock, which holds for devices built by CreateBleDemoDevice.
            var controllerData = ((ControllerMock)bleDevice).ControllerData;

            // The mock's version values are turned into strings with ToString, because
            // ControllerInfo stores firmware and hardware versions as text.
            var controllerInfo = new ControllerInfo
            {
                Type = controllerData.ControllerType,
                Name = controllerData.ControllerName,
                FwVersion = controllerData.ControllerFwVersion.ToString(),
                HwVersion = controllerData.ControllerHwVersion.ToString()
            };

            return controllerInfo;
        }
        #endregion
    }
}
