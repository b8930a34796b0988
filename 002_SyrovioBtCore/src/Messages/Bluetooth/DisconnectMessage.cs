/*
 * A message with no data whose static Name holds the class name as a string.
 */
namespace Syrovio.Bt.Core.Messages.Bluetooth
{
    public class DisconnectMessage
    {
        public static string Name = nameof(DisconnectMessage);
    }
}
