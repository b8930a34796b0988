/*
 * Carries a CancellationToken; unlike the other messages here its property has a public setter.
 */
namespace Syrovio.Xamarin.Core.Messages.Bluetooth
{
    using System.Threading;

    public class WaitForDisconnectingMessage
    {
        public CancellationToken Token { get; set; }

        public WaitForDisconnectingMessage(CancellationToken token)
        {
            this.Token = token;
        }
    }
}
