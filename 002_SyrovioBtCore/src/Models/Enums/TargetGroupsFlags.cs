using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Basic Flags to set group visibility
    /// </summary>
    [Flags]
    public enum TargetGroupsFlags : byte
    {
        None = 0x0, 
        Group01 = 0x1, 
        Group02 = 0x2, 
        Group03 = 0x4, 
        Group04 = 0x8,
        GroupAll = 0x0f
    }
}
