/*
 * Posts and removes local notifications through the AndroidX compatibility manager. Show builds an
 * ongoing notification from the title and text, attaches a pending intent that brings MainActivity
 * forward as the launcher would, and posts it under the caller's id. Cancel removes the
 * notification with that id.
 */
using System.Linq;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Droid.Services
{
    public class LocalNotificationService : ILocalNotificationService
    {
        /// <summary>
        ///     Does not work with colored vector file - only use black with transparent background
        ///     https://stackoverflow.com/questions/41856074/take-notification-icon-from-a-vector-svg
        /// </summary>
        public static int NotificationIconId { get; set; }

        private const string ChannelId = "local_notifications";

        public void Show(string title, string body, int id = 0)
        {
            var contentIntent = CreateContentIntent();
            var notificationBuilder = CreateNotificationBuilder(title, body);
            notificationBuilder.SetContentIntent(contentIntent);

            var notificationManager = NotificationManagerCompat.From(Application.Context);

            var notification = notificationBuilder.Build();
            // Posting with an id that is already shown replaces that notification in place. With
            // the default id 0, every caller that omits the id shares one slot.
            notificationManager.Notify(id, notification);
        }

        public void Cancel(int id)
        {
            var notificationManager = NotificationManagerCompat.From(Application.Context);
            notificationManager.Cancel(id);
        }

        private static NotificationCompat.Builder CreateNotificationBuilder(string title, string body)
        {
            EnsureChannel();
            var notificationBuilder = new NotificationCompat.Builder(Application.Context, ChannelId);

            notificationBuilder.SetContentTitle(title);
            notificationBuilder.SetContentText(body);
            // The user cannot swipe an ongoing notification away, so each one stays until Cancel
            // is called with its id.
            notificationBuilder.SetOngoing(true);

            // Zero, the int default, means no icon was configured, and then no small icon is set
            // on the builder.
            if (NotificationIconId != default(int))
                notificationBuilder.SetSmallIcon(NotificationIconId);

            return notificationBuilder;
        }

        private static void EnsureChannel()
        {
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                return;
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Notifications", NotificationImportance.Default));
        }

        private static PendingIntent CreateContentIntent()
        {
            var intent = new Android.Content.Intent(Application.Context, typeof(MainActivity));
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            // Request code 0 with UpdateCurrent makes every notification reuse one PendingIntent
            // and refresh it, instead of creating a new one each time.
            return PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent);
        }
    }
}
