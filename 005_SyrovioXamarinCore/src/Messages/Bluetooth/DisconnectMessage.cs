/*
 * Payload-free message class; its static Name field holds a string identifier.
 */
namespace Syrovio.Xamarin.Core.Messages.Bluetooth
{
    public class DisconnectMessage
    {
        public DisconnectMessage()
        {
        }

        public static string Name = "DisconnectMessage";
    }
}
