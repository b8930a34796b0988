using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Services
{
    /// <summary>
    /// The language of the app's texts: the languages the app has texts for, the one chosen (kept in the settings,
    /// at first the phone's language where the app has it, else English), the texts and the language-suffixed names
    /// of the resource files in that language.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        private const string DefaultLanguageCode = "en";
        private readonly ISettings _settings;
        private Language _currentLanguage;

        public LocalizationService(ILocalizationInfo localizationInfo, ISettings settings)
        {
            _settings = settings;
            SupportedLanguages = new List<Language>
            {
                new Language { CultureInfo = new CultureInfo(DefaultLanguageCode) }
            };

            var savedCode = _settings.GetValueOrDefault(SettingsKeys.Language, string.Empty);
            var phoneCode = localizationInfo?.GetCurrentCultureInfo()?.TwoLetterISOLanguageName;
            _currentLanguage = FindLanguage(savedCode) ?? FindLanguage(phoneCode) ?? FindLanguage(DefaultLanguageCode);
            AppResources.Culture = _currentLanguage.CultureInfo;
        }

        public IEnumerable<Language> SupportedLanguages { get; }

        public Language CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                _currentLanguage = value ?? FindLanguage(DefaultLanguageCode);
                AppResources.Culture = _currentLanguage.CultureInfo;
                _settings.AddOrUpdateValue(SettingsKeys.Language, _currentLanguage.CultureInfo.TwoLetterISOLanguageName);
            }
        }

        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            return AppResources.ResourceManager.GetString(key, _currentLanguage.CultureInfo) ?? key;
        }

        /// <summary>
        /// The file name with the language code before its extension ("LicenseInfo.html" in German: "LicenseInfo_de.html").
        /// </summary>
        public string GetLocalizedFileName(string fileName, bool useDefaultLanguage = false)
        {
            var code = useDefaultLanguage ? DefaultLanguageCode : _currentLanguage.CultureInfo.TwoLetterISOLanguageName;
            return Path.ChangeExtension(fileName, null) + "_" + code + Path.GetExtension(fileName);
        }

        private Language FindLanguage(string code)
        {
            return string.IsNullOrEmpty(code)
                ? null
                : SupportedLanguages.FirstOrDefault(l => string.Equals(l.CultureInfo.TwoLetterISOLanguageName, code, StringComparison.OrdinalIgnoreCase));
        }
    }
}
