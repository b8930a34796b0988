/*
 * Holds demo scene payloads as byte arrays keyed by integer, in a public dictionary that starts
 * empty.
 */
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    public class ScenesDataMock
    {
        public Dictionary<int, byte[]> ScenesGroupcastData;
        public ScenesDataMock()
        {
            ScenesGroupcastData = new Dictionary<int, byte[]>();
        }
    }
}
