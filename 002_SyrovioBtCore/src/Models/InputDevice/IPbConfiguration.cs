/*
 * Push-button settings per press kind, each a command paired with a byte parameter, plus a 16-bit
 * bitmask that selects the target groups.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    public interface IPbConfiguration
    {
        (PbCommandsSp PbSpCommands, byte PbSpParameter) CommandExtendedSp { get; set; }
        (PbCommandsLp PbLpCommands, byte PbLpParameter) CommandExtendedLp { get; set; }
        (PbCommandsDp PbDpCommands, byte PbDpParameter) CommandExtendedDp { get; set; }
        ushort TargetGroupBitMask { set; get; }
    }

}
