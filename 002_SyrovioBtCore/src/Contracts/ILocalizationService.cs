/*
 * Holds the current and supported languages, looks up strings by key, and maps file names to
 * localized names, optionally using the default language.
 */
using Syrovio.Bt.Core.Models;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ILocalizationService
    {
        Language CurrentLanguage { get; set; }
        IEnumerable<Language> SupportedLanguages { get; }
        string GetString(string key);
        string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false);
    }
}
