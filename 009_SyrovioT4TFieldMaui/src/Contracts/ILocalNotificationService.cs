namespace Syrovio.T4TField.Maui.Contracts
{
    /// <summary>
    /// Provides methods to handle local notifications
    /// </summary>
    public interface ILocalNotificationService
    {
        /// <summary>
        /// Send local notification to system with the specific parameter
        /// </summary>
        /// <param name="title">The title of the local notifcation</param>
        /// <param name="body">The body text of the local notification</param>
        /// <param name="id">The id of the notification, needed for cancel the notification</param>
        void Show(string title, string body, int id = 0);

        /// <summary>
        /// Cancel the previously triggered notification
        /// </summary>
        /// <param name="id">The ID of the notification</param>
        void Cancel(int id);
    }
}
