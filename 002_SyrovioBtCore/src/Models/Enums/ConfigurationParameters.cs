/*
 * Names of editable configuration items, implicitly numbered 0 through 6 by order.
 */
using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    public enum ConfigurationParameters
    {
        TargetGroups,
        Action,
        CmdSp,
        CmdLp,
        CmdDp,
        Position,
        Name
    }
}
