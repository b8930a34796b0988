namespace Syrovio.Xamarin.Core.Messages.Bluetooth
{
    /// <summary>
    /// Reports the end of a controller scan, with a flag set once telling whether a timeout ended
    /// it.
    /// </summary>
    public class ScanningForControllersEndedMessage
    {
        public ScanningForControllersEndedMessage(bool isTriggeredByTimeout)
        {
            this.IsTriggeredByTimeout = isTriggeredByTimeout;
        }

        public bool IsTriggeredByTimeout { get; }
    }
}
