namespace Syrovio.T4TField.Utils
{
    /// <summary>
    /// Keys for settings.
    /// </summary>
    public static class SettingsKeys
    {
        /// <summary>
        /// The language settings key.
        /// </summary>
        public const string Language = "language";

        /// <summary>
        /// The privacy agreement is accepted.
        /// </summary>
        public const string PrivacyAgreementAccepted = "PrivacyAgreementAccepted";

        /// <summary>
        /// Cache for creating the ParameterContainer for T4T PCA.
        /// </summary>
        public const string ParameterCacheKey = "ParameterCacheKey";

        /// <summary>
        /// App agreements are accepted by the user
        /// </summary>
        public const string AgreementsAccepted = "AgreementsAccepted";
    }
}
