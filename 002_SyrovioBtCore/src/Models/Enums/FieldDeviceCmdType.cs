using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Type of command written to controller, Broadcast, Groupcast or unicast
    /// </summary>
    public enum FieldDeviceCmdType
    {
        Broadcast = 0,
        Groupcast,
        Unicast,
        GroupcastWithBitmaskAddress,
        Invalid
    }
}
