/*
 * Describes an app user by name and company, and adds a permission level in the derived type.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.App
{
    public class User
    {
        public string Name { get; set; }
        public string Company { get; set; }
    }

    public class UserWithPermissions : User
    {
        public UserPermissions Permission { get; set; }
    }
}
