/*
 * Reports that scanning stopped, and whether a timeout ended it.
 */
namespace Syrovio.Bt.Core.Messages.Bluetooth
{
    public class ScanningForControllersEndedMessage
    {
        public bool IsTriggeredByTimeout { get; }
        public ScanningForControllersEndedMessage(bool isTriggeredByTimeout)
        {
            IsTriggeredByTimeout = isTriggeredByTimeout;
        }
    }
}
