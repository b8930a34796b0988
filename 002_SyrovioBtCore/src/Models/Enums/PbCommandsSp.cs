/*
 * Short-press subset of PbCommands with matching codes; members are not in numeric order, since
 * LrResume (0x0D) comes last.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbCommandsSp
    {
        Disabled = 0x00,

        SwitchOn = 0x01,
        SwitchOff = 0x02,
        Toggle = 0x03,
        ToggleLrGroup = 0x0B,
        RecallSceneX = 0x10,
        HclResume = 0x12,
        ScenesToggle = 0x13,
        LrResume = 0x0D,
    }
}
