/*
 * Exposes one string setting persisted through the cross-platform settings plugin under a single
 * fixed key; reads return the default whenever nothing is stored yet.
 */
namespace Syrovio.Xamarin.Core.Helpers
{
    using Plugin.Settings;
    using Plugin.Settings.Abstractions;

    public static class Settings
    {
        private static ISettings AppSettings => CrossSettings.Current;

        const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;

        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }
    }
}
