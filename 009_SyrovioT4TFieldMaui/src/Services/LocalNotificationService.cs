using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend;

namespace Syrovio.T4TField.Maui.Services
{
    /// <summary>
    /// Local notifications. Off the phone there is no notification area: a notification is written
    /// to the console and the log.
    /// </summary>
    public class LocalNotificationService : ILocalNotificationService
    {
        public void Show(string title, string body, int id = 0)
        {
            Logger.Trace("LocalNotificationService.Show(): {0} {1}: {2}", id, title, body);
            Console.WriteLine($"[notification {id}] {title}: {body}");
        }

        public void Cancel(int id)
        {
            Logger.Trace("LocalNotificationService.Cancel(): {0}", id);
            Console.WriteLine($"[notification {id}] cancelled");
        }
    }
}
