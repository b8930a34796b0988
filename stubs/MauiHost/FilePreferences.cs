// Stand-in for the Android shared preferences behind MAUI's Preferences (IPreferences). The default set is the app's
// default shared preferences, which Plugin.Settings (CrossSettings.Current) keeps too on the phone: its values are read
// and written there, and preferences.json in the host's data folder lists their keys (for Clear); the values of the
// other shared names are kept in preferences.json, one set per name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Microsoft.Maui.Storage;
using Plugin.Settings;

namespace MauiHost
{
    /// <summary>
    /// Every set is kept in one dictionary, loaded from preferences.json at construction and
    /// written back in full after each change under a lock; the default set's entries there hold
    /// empty strings, as its values live in CrossSettings.
    /// </summary>
    internal sealed class FilePreferences : IPreferences
    {
        private readonly string _file;
        private readonly Dictionary<string, Dictionary<string, string>> _sets;

        public FilePreferences(string folder)
        {
            this._file = Path.Combine(folder, "preferences.json");
            this._sets = File.Exists(this._file)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(this._file))
                : new Dictionary<string, Dictionary<string, string>>();
        }

        public bool ContainsKey(string key, string sharedName = null)
        {
            if (sharedName == null)
                return CrossSettings.Current.GetValueOrDefault<object>(key, null) != null;
            lock (this._sets)
                return this.Set(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (this._sets)
            {
                if (sharedName == null)
                    CrossSettings.Current.AddOrUpdateValue<object>(key, null);
                this.Set(sharedName).Remove(key);
                this.Save();
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (this._sets)
            {
                if (sharedName == null)
                    foreach (var key in this.Set(null).Keys)
                        CrossSettings.Current.AddOrUpdateValue<object>(key, null);
                this.Set(sharedName).Clear();
                this.Save();
            }
        }

        /// <summary>
        /// Takes a value of any type, kept as invariant text; MAUI's Preferences throws
        /// NotSupportedException for a type outside its supported set.
        /// </summary>
        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (this._sets)
            {
                if (sharedName == null)
                    CrossSettings.Current.AddOrUpdateValue(key, value);
                if (value == null)
                    this.Set(sharedName).Remove(key);
                else if (sharedName == null)
                    this.Set(null)[key] = string.Empty;
                else
                    this.Set(sharedName)[key] = value switch
                    {
                        DateTime date => date.ToBinary().ToString(CultureInfo.InvariantCulture),
                        DateTimeOffset offset => offset.ToString("o", CultureInfo.InvariantCulture),
                        IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                        _ => value.ToString()
                    };
                this.Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            if (sharedName == null)
                return this.ContainsKey(key) ? CrossSettings.Current.GetValueOrDefault(key, defaultValue) : defaultValue;
            string text;
            lock (this._sets)
            {
                if (!this.Set(sharedName).TryGetValue(key, out text))
                    return defaultValue;
            }
            var type = typeof(T);
            if (type == typeof(DateTime))
                return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(DateTimeOffset))
                return (T)(object)DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private Dictionary<string, string> Set(string sharedName)
        {
            var name = sharedName ?? string.Empty;
            if (!this._sets.TryGetValue(name, out var set))
                this._sets[name] = set = new Dictionary<string, string>();
            return set;
        }

        private void Save() => File.WriteAllText(this._file, JsonSerializer.Serialize(this._sets));
    }
}
