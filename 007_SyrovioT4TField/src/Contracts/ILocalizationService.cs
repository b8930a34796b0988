namespace Syrovio.T4TField.Contracts
{
    using System.Collections.Generic;
    using Syrovio.T4TField.Models;

    /// <summary>
    /// Defines the structure of the localization service.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Gets the currently used language.
        /// </summary>
        Language CurrentLanguage { get; set; }

        /// <summary>
        /// Gets all supported languages of the app.
        /// </summary>
        IEnumerable<Language> SupportedLanguages { get; }

        /// <summary>
        /// Gets the string for the given key.
        /// </summary>
        /// <param name="key">String key</param>
        /// <returns>Localized string</returns>
        string GetString(string key);

        /// <summary>
        /// Gets the associated filename for the current language
        /// </summary>
        /// <param name="fileName">The name of the file to be localized</param>
        /// <param name="useDefaultLanguage">Flag, whether the default language should be used. If true, the method will return the fileName.</param>
        string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false);
    }
}
