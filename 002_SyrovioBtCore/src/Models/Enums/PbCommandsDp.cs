/*
 * Double-press subset of PbCommands with the same codes, so casts between them match.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbCommandsDp
    {

        Disabled = 0x00,
        RecallSceneX = 0x10,
        StoreSceneX = 0x11,
        StartStopLR = 0x0A
    }
}
