/*
 * Contract for loading and saving the user, exposing role flags, and checking which ControllerType
 * values the user may use.
 */
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Contracts
{
	public interface IUserService
	{
		User GetUser();

		void SaveUser(User user);

		bool IsTestUser { get; }

		bool IsSpecialUser { get; }

		bool IsGod { get; }

		bool IsControllerTypeSupported(ControllerType type);
	}
}
