/*
 * Gets and saves the User, returns its permissions, and exposes an IsGod flag.
 */
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IUserService
    {
        User GetUser();
        UserPermissions GetUserPermissions();
        void SaveUser(User user);
        bool IsGod { get; }
    }
}
