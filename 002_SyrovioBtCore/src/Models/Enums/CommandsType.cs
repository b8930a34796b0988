/*
 * Light command kinds, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum CommandsType
    {
        Switch,
        Dim,
        TunnableWhite
    }
}
