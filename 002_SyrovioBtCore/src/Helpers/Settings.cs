/*
 * Stores a single string setting in the platform's persistent settings under a fixed key.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Syrovio.Bt.Core.Helpers
{
    public static class Settings
    {
        private static readonly string SettingsDefault = string.Empty;

        private const string SettingsKey = "settings_key";

        /// <summary>
        /// Reads CrossSettings.Current on each access instead of keeping a copy.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string GeneralSettings
        {
            // Returns SettingsDefault when the key has never been written.
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }
    }
}
