/*
 * Gets and sets the current language and lists the supported ones. Also looks up strings by key
 * and builds language-specific file names, optionally for the default language.
 */
using System.Collections.Generic;
using Syrovio.Xamarin.Core.Common.Models;

// ReSharper disable once CheckNamespace
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface ILocalizationService
    {
        Language CurrentLanguage { get; set; }
        IEnumerable<Language> SupportedLanguages { get; }
        string GetString(string key);
        string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false);
    }
}
