/*
 * String keys for stored user settings. The constant's value, not its field name, is the lookup
 * text, so changing a value stops lookups from finding anything saved under the old text.
 */
namespace Syrovio.Bt.Core.Utils
{
    public static class SettingsKeys
    {
        //Language
        public const string Language = "language";

        //Personal Information Setting Keys
        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string Email = "Email";
        public const string Company = "Company";
        public const string Phone = "Phone";

        public const string FavoriteDeviceId = "FavoriteDeviceId";
        public const string IsUserRegistered = "IsUserRegistered";
        public const string AgreementsAccepted = "AgreementsAccepted";

        /// <summary>
        /// Token keys for the list, the last index used, and the count.
        /// </summary>
        public const string TokenList = "TokenList";
        public const string LastTokenIndex = "LastTokenIndex";
        public const string TokensCount = "TokensCount";
    }
}
