/*
 * Posts and removes notifications that cannot be swiped away and that open MainActivity when
 * tapped; reusing an id replaces or cancels that notification.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;

using Syrovio.Xamarin.Core.Contracts;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public class LocalNotificationService : ILocalNotificationService
{
	/// <summary>
	/// Drawable resource id set by the host app; 0 means unset, and then no small icon is applied.
	/// </summary>
	public static int NotificationIconId { get; set; }

	public void Show(string title, string body, int id = 0)
	{
		var builder = new NotificationCompat.Builder(Application.Context);

		builder.SetContentTitle(title);
		builder.SetContentText(body);
		builder.SetOngoing(true);
		if (NotificationIconId != 0)
			builder.SetSmallIcon(NotificationIconId);

		// The main action and launcher category make a tap resume the app as the home-screen icon
		// would.
		var resultIntent = new Intent(Application.Context, typeof(MainActivity));
		resultIntent.SetAction(Intent.ActionMain);
		resultIntent.AddCategory(Intent.CategoryLauncher);

		// Request code 0 with UpdateCurrent means every notification shares one PendingIntent,
		// updated in place.
		var resultPendingIntent = PendingIntent.GetActivity(Application.Context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
		builder.SetContentIntent(resultPendingIntent);

		var notificationManager = NotificationManagerCompat.From(Application.Context);
		var notification = builder.Build();
		notificationManager.Notify(id, notification);
	}

	public void Cancel(int id)
	{
		NotificationManagerCompat.From(Application.Context).Cancel(id);
	}
}
}
