/*
 * Simulates a DaliEcoBt controller: the base constructor builds its name, data and services before
 * InitLightServiceLevels wires the light toggle to the levels.
 */
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    public class DaliEcoBtControllerMock : ControllerMock
    {
        public DaliEcoBtControllerMock(ControllerInfoStates controllerInfoState, string name,
            Guid id = default, int rssi = 0) : base(ControllerTypes.DaliEcoBt, controllerInfoState, name, id, rssi)
        {
            InitLightServiceLevels();
        }
    }
}
