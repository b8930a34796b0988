/*
 * Shows a local notification under an id and cancels it by that id; the id defaults to 0.
 */
namespace Syrovio.Bt.Core.Contracts
{
    public interface ILocalNotificationService
    {
        void Show(string title, string body, int id = 0);
        void Cancel(int id);
    }
}
