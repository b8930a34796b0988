/*
 * Lists even positions two apart, so each entry has two slots before the next; for example
 * MaxTwLevel is at 4 and MinTwLevel at 6.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public enum Configuration2ByteParametersPageIds
    {
        StandByTime = 0,
        TunableWhite = 2,
        MaxTwLevel = 4,
        MinTwLevel = 6,
        PhysicalMaxTwLevel = 8,
        PhysicalMinTwLevel = 10,
        MotionDetectionInhibitTime = 12,
    }
}
