// Stand-in for Plugin.Settings (CrossSettings): the host's settings store, kept as a JSON file in the folder named by
// the SYROVIO_SETTINGS_DIR environment setting, or else in the user's local application-data folder.
using System;
using System.IO;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> _current = new Lazy<ISettings>(() => new JsonFileSettings(SettingsFilePath()));

        public static ISettings Current => _current.Value;

        private static string SettingsFilePath()
        {
            var folder = Environment.GetEnvironmentVariable("SYROVIO_SETTINGS_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Syrovio");
            return Path.Combine(folder, "settings.json");
        }
    }
}
