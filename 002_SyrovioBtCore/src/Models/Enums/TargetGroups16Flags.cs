using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Basic Flags to set group visibility when the maximum allowed number of groups is 16
    /// </summary>
    [Flags]
    public enum TargetGroups16Flags : ushort
    {
        GroupNone = 0x0000,
        Group01 = 0x0001,
        Group02 = 0x0002,
        Group03 = 0x0004,
        Group04 = 0x0008,
        Group05 = 0x0010,
        Group06 = 0x0020,
        Group07 = 0x0040,
        Group08 = 0x0080,
        Group09 = 0x0100,
        Group10 = 0x0200,
        Group11 = 0x0400,
        Group12 = 0x0800,
        Group13 = 0x1000,
        Group14 = 0x2000,
        Group15 = 0x4000,
        GroupAll = 0xffff,

        // names the push-button function sets use
        Unknown = GroupNone,
        Group1 = Group01,
        Group2 = Group02,
        Group3 = Group03,
        Group4 = Group04,
        AllGroups = GroupAll
    }
}
