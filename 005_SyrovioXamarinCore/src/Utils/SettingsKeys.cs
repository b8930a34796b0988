/*
 * String keys for stored settings: language, user contact fields, the favourite device, and the
 * registration and agreement flags.
 */
namespace Syrovio.Xamarin.Core.Utils
{
    public static class SettingsKeys
    {
        /// <summary>
        /// Only this key's string is lowercase; every other key here equals its constant's name.
        /// </summary>
        public const string Language = "language";

        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string Email = "Email";
        public const string Company = "Company";
        public const string Phone = "Phone";

        public const string FavoriteDeviceId = "FavoriteDeviceId";
        public const string IsUserRegistered = "IsUserRegistered";

        public const string AgreementsAccepted = "AgreementsAccepted";
    }
}
