/*
 * Keeps the user's name and company in key-value settings and derives flags by comparing them with
 * fixed strings. Each flag rereads the settings on every access. One name and company pair lets
 * IsControllerTypeSupported accept every type except NotImplemented.
 */
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Models.App;
using Plugin.Settings.Abstractions;

namespace Syrovio.Xamarin.Core.Services
{
    public class UserService : IUserService
    {
        private readonly ISettings _settingsService;

        private const string TestUserName = "Test Syrovio";
        private const string SpecialUserName = "Force Update";
        private const string SpecialUserCompany = "Syrovio";
        private const string GodName = "Quinn";

        public UserService(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public User GetUser()
        {
            // Missing keys give empty strings, so a user who has never been saved has a blank name
            // and company.
            return new User
            {
                Name = _settingsService.GetValueOrDefault("FirstName", string.Empty),
                Company = _settingsService.GetValueOrDefault("Company", string.Empty)
            };
        }

        public bool IsTestUser
        {
            // Only the name is compared here; company is ignored. All these comparisons are exact
            // and case-sensitive.
            get { return GetUser().Name == TestUserName; }
        }

        public bool IsSpecialUser
        {
            get
            {
                var user = GetUser();
                return user.Name == SpecialUserName && user.Company == SpecialUserCompany;
            }
        }

        public bool IsGod
        {
            get
            {
                var user = GetUser();
                return user.Name == GodName && user.Company == SpecialUserCompany;
            }
        }

        public void SaveUser(User user)
        {
            // These keys must match those read in GetUser, or a saved user would not be read back.
            _settingsService.AddOrUpdateValue("FirstName", user.Name);
            _settingsService.AddOrUpdateValue("Company", user.Company);
        }

        /// <summary>
        /// For the matching user, every type other than NotImplemented returns true. Everyone else,
        /// and NotImplemented for anyone, goes to the general support check.
        /// </summary>
        public bool IsControllerTypeSupported(ControllerType type)
        {
            if (type != ControllerType.NotImplemented && IsGod)
            {
                return true;
            }
            return Syrovio.IsControllerTypeSupported(type);
        }
    }
}
