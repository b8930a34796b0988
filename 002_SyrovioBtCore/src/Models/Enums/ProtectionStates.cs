namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Protection states a controller can have
    /// </summary>
    public enum ProtectionStates
    {
        //Undefined state
        Unknown = 0,

        //Not password protected, Current Time < ProtectionExpirationTime
        FreeAccessAdminPasswordValid = 1,

        //Not password protected, Current Time > ProtectionExpirationTime
        FreeAccessAdminPasswordExpired = 2,

        //Password protected, password known and valid -> AdminPassword in SQL DB
        ProtectedKnownAdminPassword = 3,

        //Password protected, but different password -> AdminPassword NOT in SQL DB
        ProtectedUnknownAdminPassword = 4,

        //Password protected, password known and valid -> AdminPassword in SQL DB and app checked the validity of the pw
        ProtectedKnownAdminPasswordAndChecked = 5
    }
}
