using System;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Run state of the foregrounds of all groups
    /// </summary>
    [Flags]
    public enum HclAllForegroundStates
    {
        Suspended = 0x00,
        Gp1Run = 0x01,
        Gp2Run = 0x02,
        Gp3Run = 0x04,
        Gp4Run = 0x08,
    }
}
