/*
 * Persists app preferences and per-controller tokens through the ISettings store. The flag,
 * language and favorite-device properties each read and write a single key with a fixed default.
 * Tokens are kept in memory as a list of (controller id, token) pairs. The constructor loads that
 * list as JSON from the "TokenList" key and caps it at TokensMaxStorage entries. Each change
 * writes the whole list back as JSON. The list is ordered oldest first, so trimming removes
 * entries from the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Services
{
    public class AppSettingsService : IAppSettingsService
    {
        private const string FirstLaunchKey = "FirstLaunch";
        private const string PrivacyAgreementKey = "PrivacyAgreement";
        private const string TermsOfUseAgreementKey = "TermsOfUseAgreement";

        private readonly ISettings _settings;
        /// <summary>
        /// Index 0 holds the oldest pair; StoreToken appends, so the last pair is the most recently
        /// stored.
        /// </summary>
        private readonly List<(Guid ControllerId, UInt64 Token)> _tokenListArray;

        public AppSettingsService(ISettings settings)
        {
            _settings = settings;
            // A null deserialization result falls back to an empty list, so later trimming and
            // lookups never see null.
            _tokenListArray = JsonConvert.DeserializeObject<List<(Guid, UInt64)>>(TokenList) ?? new List<(Guid, UInt64)>();
            
            // Removing the old tokens to keep the settings file small
            while (_tokenListArray.Count > TokensMaxStorage)
            {
                _tokenListArray.RemoveAt(0);
            }

            // Writes the trimmed list back immediately, so after construction the stored value
            // holds at most TokensMaxStorage entries.
            TokenList = JsonConvert.SerializeObject(_tokenListArray);
        }

        /// <inheritdoc cref="IAppSettingsService.FirstLaunchValue"/>
        public bool FirstLaunchValue
        {
            // Returns true until something stores false.
            get => _settings.GetValueOrDefault(FirstLaunchKey, true);
            set => _settings.AddOrUpdateValue(FirstLaunchKey, value);
        }

        /// <inheritdoc cref="IAppSettingsService.TermsOfUseAgreementValue"/>
        public bool TermsOfUseAgreementValue
        {
            // Both agreement flags return false until they are set.
            get => _settings.GetValueOrDefault(TermsOfUseAgreementKey, false);
            set => _settings.AddOrUpdateValue(TermsOfUseAgreementKey, value);
        }

        /// <inheritdoc cref="IAppSettingsService.PrivacyAgreementValue"/>
        public bool PrivacyAgreementValue
        {
            get => _settings.GetValueOrDefault(PrivacyAgreementKey, false);
            set => _settings.AddOrUpdateValue(PrivacyAgreementKey, value);
        }

        /// <inheritdoc cref="IAppSettingsService.LanguageValue"/>
        public string LanguageValue
        {
            // Falls back to "en" when no language has been stored.
            get => _settings.GetValueOrDefault("language", "en");
            set => _settings.AddOrUpdateValue("language", value);
        }

        /// <inheritdoc cref="IAppSettingsService.FavoriteDeviceId"/>
        public string FavoriteDeviceId
        {
            get => _settings.GetValueOrDefault("FavoriteDeviceId", string.Empty);
            set => _settings.AddOrUpdateValue("FavoriteDeviceId", value);
        }

        #region Settings

        private string TokenList
        {
            get => _settings.GetValueOrDefault("TokenList", string.Empty);
            set => _settings.AddOrUpdateValue("TokenList", value);
        }

        private int LastTokenIndex
        {
            get => _settings.GetValueOrDefault("LastTokenIndex", 0);
            set => _settings.AddOrUpdateValue("LastTokenIndex", value);
        }

        private int TokensCount
        {
            get => _settings.GetValueOrDefault("TokensCount", 0);
            set => _settings.AddOrUpdateValue("TokensCount", value);
        }

        /// <summary>
        /// Upper bound on stored tokens. With 11 entries, the pair at index 0 is removed, leaving
        /// the 10 most recent.
        /// </summary>
        private const int TokensMaxStorage = 10;
        #endregion

        #region Implementation of IAppSettingsService

        /// <inheritdoc cref="IAppSettingsService.StoreToken"/>
        public void StoreToken(Guid controllerId, ulong token)
        {
            // Find and remove token first
            var tokenToRemove = _tokenListArray.FirstOrDefault(x => x.ControllerId == controllerId);
            // FirstOrDefault on a value tuple returns (Guid.Empty, 0) when nothing matches, so
            // Guid.Empty marks the not-found case.
            if (tokenToRemove.ControllerId != Guid.Empty)
                _tokenListArray.Remove(tokenToRemove);

            // Storing again for an existing controller removes its old pair and appends the new
            // one at the end. That makes it the newest entry, so it is trimmed last.
            _tokenListArray.Add((controllerId, token));

            // Removing the old tokens to keep the settings file small
            while (_tokenListArray.Count > TokensMaxStorage)
            {
                _tokenListArray.RemoveAt(0);
            }

            // Every store persists the entire list as JSON.
            TokenList = JsonConvert.SerializeObject(_tokenListArray);
        }

        /// <inheritdoc cref="IAppSettingsService.GetToken"/>
        public ulong GetToken(Guid controllerId)
        {
            try
            {
                // An unknown controller id yields the default tuple, so the result is 0 rather
                // than an exception.
                return _tokenListArray.FirstOrDefault(t => t.ControllerId == controllerId).Token;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return 0;
            }
        }

        #endregion Implementation of IAppSettingsService
    }
}
