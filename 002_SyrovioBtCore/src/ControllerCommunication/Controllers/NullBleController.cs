/*
 * Wraps a supplied BLE device in a BleController that adds only a type field and a zeroed firmware
 * version.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public class NullBleController : BleController
    {
        public ControllerTypes Type;

        public NullBleController(IDevice bleDevice) : base(bleDevice)
        {
            PostConstructorInit();
        }

        /// <summary>
        /// Field initializers run before the base constructor, so this 0.0.0 value is already set
        /// when PostConstructorInit runs.
        /// </summary>
        public Version FwVersion = new Version(0, 0, 0);
    }
}
