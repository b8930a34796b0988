namespace Syrovio.Xamarin.Core.Contracts
{
	/// <summary>
	/// Service which enables local notifications.
	/// </summary>
	public interface ILocalNotificationService
	{
		/// <summary>
		/// Shows a local noiication.
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="body">Body.</param>
		/// <param name="id">Identifier.</param>
		void Show(string title, string body, int id = 0);
		void Cancel(int id);
	}
}
