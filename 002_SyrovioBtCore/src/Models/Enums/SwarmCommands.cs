/*
 * Byte-sized swarm modes numbered 0 to 6, with Unknown at 4, between TxRx and the later commands.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum SwarmCommands : byte
    {
        Disable = 0,
        Tx,
        Rx,
        TxRx,
        Unknown,
        MotionDetectionGroupCommand,
        AbsoluteValueWithoutStateChange
    }
}
