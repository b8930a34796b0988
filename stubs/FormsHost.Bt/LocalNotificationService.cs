// Stand-in for 003 Droid/Services/LocalNotificationService (the phone's notification bar): a notification that is
// posted or removed is printed on the screen with its id.
using Syrovio.Bt.Core.Contracts;

namespace FormsHost.Bt
{
    public class LocalNotificationService : ILocalNotificationService
    {
        public void Show(string title, string body, int id = 0)
        {
            Screen.Note($"notification {id}: {title}: {body}");
        }

        public void Cancel(int id)
        {
            Screen.Note($"notification {id} removed");
        }
    }
}
