/*
 * Lists the fixed set of special users compiled into the app. Each user pairs a Name with a
 * UserPermissions value, and all of them share one Company value.
 * AppConfigurationLoaderFromClassFileService copies this list into
 * AppConfigurations.AppSpecialUsersList.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Shared
{
    public static class AppPermission
    {
        public static IList<UserWithPermissions> AppSpecialUsersList
        {
            // Builds a new list of five users on each read, so changes a caller makes to the
            // returned IList do not carry over to later reads.
            get
            {
                List<UserWithPermissions> appSpecialUsersList = new List<UserWithPermissions>
                {
                    new UserWithPermissions
                    {
                        // Each Name matches the name of its UserPermissions member, with one entry
                        // per permission level listed.
                        Name = "H725",
                        Company = "Syrovio",
                        Permission = UserPermissions.H725
                    },

                    new UserWithPermissions
                    {
                        Name = "PowerUser",
                        Company = "Syrovio",
                        Permission = UserPermissions.PowerUser
                    },

                    new UserWithPermissions
                    {
                        Name = "SuperUser",
                        Company = "Syrovio",
                        Permission = UserPermissions.SuperUser
                    },

                    new UserWithPermissions
                    {
                        Name = "ExpertUser",
                        Company = "Syrovio",
                        Permission = UserPermissions.ExpertUser
                    },

                    new UserWithPermissions
                    {
                        Name = "AdvancedUser",
                        Company = "Syrovio",
                        Permission = UserPermissions.AdvancedUser
                    }
                };

                return appSpecialUsersList;
            }
        }
    }
}
