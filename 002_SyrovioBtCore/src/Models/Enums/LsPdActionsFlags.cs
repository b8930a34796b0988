using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Which actions can be performed with LS/PD element
    /// </summary>
    [Flags]
    public enum LsPdActionsFlags : byte
    {
        None=0x00,
        OnlyOn=0x01,
        OnlyOff=0x02,
        OnOff=0x03,
        Default=0x03
    }
}
