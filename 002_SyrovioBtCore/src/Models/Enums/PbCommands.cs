/*
 * Full set of push-button command codes; the values skip 0x0E and 0x0F, and the Sp, Lp and Dp
 * enums reuse these same codes for their subsets.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbCommands
    {
        Disabled = 0x00,

        SwitchOn = 0x01,
        SwitchOff = 0x02,
        Toggle = 0x03,
        DimUp = 0x04,
        DimDown = 0x05,
        Dim = 0x06,
        CtUp = 0x07,
        CtDown = 0x08,
        CT = 0x09,
        StartStopLR = 0x0A,
        ToggleLrGroup = 0x0B,
        DimLrGroup = 0x0C,
        LrResume = 0x0D,
        RecallSceneX = 0x10,
        StoreSceneX = 0x11,
        HclResume = 0x12,
        ScenesToggle = 0x13
    }
}
