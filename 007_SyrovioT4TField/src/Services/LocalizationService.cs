/*
 * Picks the interface language, translates keys and builds language-suffixed file names. The
 * constructor fills the fixed list of six languages and then chooses the starting language. That
 * choice uses the saved setting first, then the device culture, then English. Every change goes
 * through CurrentLanguage, which updates AppResources and the platform culture and saves the
 * choice. GetString and GetLocalizedFileName both depend on that choice having been made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Syrovio.T4TField.Contracts;
using Syrovio.T4TField.Models;
using Syrovio.T4TField.Resources;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Syrovio.T4TField.Services
{
    public class LocalizationService : ILocalizationService
    {
        /// <summary>
        /// Serves as the fallback language and as the suffix for default file names.
        /// </summary>
        private const string DefaultLanguageCode = "en";
        private readonly ILocalizationInfo _localizationInfo;
        private readonly ISettings _settings;
        private Language _currentLanguage;
        private ResourceManager _resmgr;
        private string _resourceId;

        public LocalizationService(
            ILocalizationInfo localizationInfo,
            ISettings settings)
        {
            _localizationInfo = localizationInfo;
            _settings = settings;
            SupportedLanguages = new List<Language>
            {
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo(DefaultLanguageCode)
                },
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo("de")
                },
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo("es")
                },
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo("fr")
                },
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo("it")
                },
                new Language
                {
                    CultureInfo = new System.Globalization.CultureInfo("zh")
                }
            };

            // Must run after SupportedLanguages is set, because the choice searches that list; it
            // also creates _resmgr, which GetString needs.
            InitializeCurrentLanguage();
        }

        public IEnumerable<Language> SupportedLanguages { get; private set; }

        public Language CurrentLanguage
        {
            get => _currentLanguage;

            // A null value throws on CultureInfo before anything is saved.
            set
            {
                _currentLanguage = value;
                AppResources.Culture = _currentLanguage.CultureInfo;
                _localizationInfo.SetCultureInfo(_currentLanguage.CultureInfo);

                // Saving here means even the first automatic choice is written to the settings.
                SaveCurrentLanguage();
            }
        }

        public string GetString(string key)
        {
            // The ResourceManager falls back through parent cultures to the neutral resources; a
            // null result means no resource set has the key.
            string localizedValue = _resmgr.GetString(key, _currentLanguage.CultureInfo);
            if (localizedValue == null)
            {
                // This key was not found in the resources file. Just display the key to the user as fallback.
                localizedValue = key;
            }

            return localizedValue;
        }

        public string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false)
        {
            string language = DefaultLanguageCode;
            if (!useDefaultLanguage)
            {
                language = CurrentLanguage.CultureInfo.Name.ToLower();

                // Only the two characters after the first hyphen are kept, so "de-ch" gives "ch".
                if (language.Contains("-"))
                    language = language.Substring(language.IndexOf("-", StringComparison.Ordinal) + 1, 2);
            }
            // Removes the extension, appends the suffix and puts the extension back, so
            // "manual.pdf" with "fr" gives "manual_fr.pdf".
            return Path.ChangeExtension(fileName, null) + "_" + language + Path.GetExtension(fileName);
        }

        private void InitializeCurrentLanguage()
        {
            System.Globalization.CultureInfo currentCultureInfo = _localizationInfo.GetCurrentCultureInfo();
            // A saved choice wins over the device culture; only a missing or empty value falls
            // through.
            string cultureName = _settings.GetValueOrDefault("language");
            if (string.IsNullOrEmpty(cultureName))
            {
                if (IsSupportedCulture(currentCultureInfo))
                {
                    // A device culture of "fr-CA" counts as supported and gives "fr".
                    cultureName = currentCultureInfo.TwoLetterISOLanguageName;
                }
                else
                {
                    // default "fallback" culture info
                    cultureName = DefaultLanguageCode;
                }
            }

            // A saved name that is not a valid culture name throws here.
            var cultureInfo = new System.Globalization.CultureInfo(cultureName);
            _resourceId = typeof(AppResources).FullName;
            _resmgr = new ResourceManager(_resourceId, typeof(AppResources).GetTypeInfo().Assembly);
            // Matching goes from the exact name ignoring case, to the first entry with the same
            // two-letter code, to English; a saved "it-IT" would therefore select "it".
            Language cci = SupportedLanguages.SingleOrDefault(l =>
                                  l.CultureInfo.Name.Equals(cultureInfo.Name, StringComparison.OrdinalIgnoreCase)) ??
                              SupportedLanguages.FirstOrDefault(l =>
                                  l.CultureInfo.TwoLetterISOLanguageName.Equals(
                                      cultureInfo.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase)) ??
                              SupportedLanguages.Single(l => l.CultureInfo.Name == DefaultLanguageCode);
            CurrentLanguage = cci;
        }

        private bool IsSupportedCulture(System.Globalization.CultureInfo cultureInfo)
        {
            // Only two-letter codes are compared, so any regional variant of a listed language is
            // accepted.
            return SupportedLanguages
                .Any(s => s.CultureInfo.TwoLetterISOLanguageName == cultureInfo.TwoLetterISOLanguageName);
        }

        private void SaveCurrentLanguage()
        {
            // save the new culture info
            _settings.AddOrUpdateValue("language", _currentLanguage.CultureInfo.Name);
        }
    }
}
