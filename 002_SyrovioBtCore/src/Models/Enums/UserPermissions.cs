namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Types of possible user permissions
    /// </summary>
    public enum UserPermissions
    {
        //God user has all permissions - this is the default state when the device is new and not connected
        God = 0,

        //Can access power config options like changing Firmware of the controller
        PowerUser = 1,

        //Can access super config options
        SuperUser = 2,

        //Can access expert config options
        ExpertUser = 3,

        //Can access advanced options of the controller (extended config and live data) without protection
        AdvancedUser = 4,

        //No permissions
        None = 5,

        //Level of the features every user sees (001 AppConfiguration): a feature is shown to the users whose
        //value is at most its own, None's included
        Customer = 6,

        //First of the special users (001 AppPermission), ahead of PowerUser: the one user with all permissions,
        //whom the God checks are for
        H725 = God
    }
}
