/*
 * Keeps four user preferences in the injected Plugin.Settings store, with each property reading
 * and writing its own fixed key. Nothing is cached here, so every get and set goes straight to the
 * store. A getter returns its default when no value has been stored: true for first launch, false
 * for both agreements, and "en" for language.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Plugin.Settings.Abstractions;

namespace Syrovio.Xamarin.Core.Common.Services
{
    public class AppSettingsService : IAppSettingsService
    {
        #region -- private members --

        private readonly ISettings _settings;

        #endregion
        #region -- public members --

        /// <summary>
        /// These key strings name the stored entries, so renaming one makes values saved under the
        /// old key unreachable and the getter falls back to its default.
        /// </summary>
        private const string LanguageKey = "Language";
        private const string FirstLaunchKey = "FirstLaunch";
        private const string PrivacyAgreementKey = "PrivacyAgreement";
        private const string TermsOfUseAgreementKey = "TermsOfUseAgreement";

        public AppSettingsService(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The default is true, so a fresh install reads as a first launch until something assigns
        /// false.
        /// </summary>
        public bool FirstLaunchValue
        {
            get
            {
                return _settings.GetValueOrDefault(FirstLaunchKey, true);
            }
            set
            {
                _settings.AddOrUpdateValue(FirstLaunchKey, value);
            }
        }

        public bool TermsOfUseAgreementValue
        {
            get
            {
                return _settings.GetValueOrDefault(TermsOfUseAgreementKey, false);
            }
            set
            {
                _settings.AddOrUpdateValue(TermsOfUseAgreementKey, value);
            }
        }

        public bool PrivacyAgreementValue
        {
            get
            {
                return _settings.GetValueOrDefault(PrivacyAgreementKey, false);
            }
            set
            {
                _settings.AddOrUpdateValue(PrivacyAgreementKey, value);
            }
        }

        /// <summary>
        /// With nothing stored, this returns "en" rather than null or an empty string.
        /// </summary>
        public string LanguageValue
        {
            get
            {
                return _settings.GetValueOrDefault(LanguageKey, "en");
            }
            set
            {
                _settings.AddOrUpdateValue(LanguageKey, value);
            }
        }

        #endregion
    }
}
