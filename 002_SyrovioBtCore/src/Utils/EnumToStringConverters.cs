/*
 * Turns a swarm command into its display text taken from AppResources. Unknown and any value not
 * listed give the unknown-command text.
 */
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Utils
{
    public static class EnumToStringConverters
    {
        public static string SwarmCommandToString(SwarmCommands cmd)
        {
            switch (cmd)
            {
                case SwarmCommands.Disable:
                    return AppResources.SwarmCommandDisable;
                case SwarmCommands.Tx:
                    return AppResources.SwarmCommandTx;
                case SwarmCommands.Rx:
                    return AppResources.SwarmCommandRx;
                case SwarmCommands.TxRx:
                    return AppResources.SwarmCommandTxRx;
                case SwarmCommands.Unknown:
                default:
                    return AppResources.SwarmCommandUnknown;
            }
        }
    }
}
