/*
 * Stores the user's name and company in settings under "FirstName" and "Company", and derives
 * permissions by matching both values against the app configuration's special users.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using System.Linq;
using Syrovio.Bt.Core.Utils;

using Plugin.Settings.Abstractions;

namespace Syrovio.Bt.Core.Services
{
    public class UserService : IUserService
    {
        private readonly ISettings _settingsService;

        public bool IsGod => GetUserPermissions() == UserPermissions.God;

        public UserService(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public User GetUser()
        {
            return new User
			{
				Name = _settingsService.GetValueOrDefault("FirstName", string.Empty),
				Company = _settingsService.GetValueOrDefault("Company", string.Empty)
			};
        }

        /// <summary>
        /// Only an entry whose Name and Company both equal the stored values matches, and no match
        /// gives None. Unset settings read as empty strings.
        /// </summary>
        public UserPermissions GetUserPermissions()
        {
            var user = GetUser();

            // The configuration service is looked up again on each call, including each IsGod
            // read.
            var appConfiguration = ServiceUtils.GetService<IAppConfigurationService>();
            var userWithPermissions = appConfiguration.AppSpecialUsersList.FirstOrDefault(x => x.Name == user.Name && x.Company == user.Company);

            return userWithPermissions?.Permission ?? UserPermissions.None;
        }

        public void SaveUser(User user)
        {
            _settingsService.AddOrUpdateValue("FirstName", user.Name);
            _settingsService.AddOrUpdateValue("Company", user.Company);
        }
    }
}
