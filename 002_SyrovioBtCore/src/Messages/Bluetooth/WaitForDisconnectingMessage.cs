/*
 * Carries a cancellation token that goes with a request to wait for a disconnect.
 */
using System.Threading;

namespace Syrovio.Bt.Core.Messages.Bluetooth
{
    public class WaitForDisconnectingMessage
    {
        public CancellationToken Token { get; set; }
        public WaitForDisconnectingMessage(CancellationToken token)
        {
            Token = token;
        }
    }
}
