// Stand-in for Plugin.Settings: an ISettings whose values live in one JSON file, written after every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public class JsonFileSettings : ISettings
    {
        private readonly string _filePath;
        private readonly object _lock = new object();
        private Dictionary<string, JsonElement> _values;

        public JsonFileSettings(string filePath)
        {
            _filePath = filePath;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                if (!Values.TryGetValue(key, out JsonElement element))
                    return defaultValue;
                try
                {
                    return element.Deserialize<T>();
                }
                catch (JsonException)
                {
                    return defaultValue;
                }
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_lock)
            {
                var element = JsonSerializer.SerializeToElement(value);
                if (Values.TryGetValue(key, out JsonElement old) && old.GetRawText() == element.GetRawText())
                    return false;
                Values[key] = element;
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllText(_filePath, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
        }

        private Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, JsonElement>();
                    if (File.Exists(_filePath))
                    {
                        try
                        {
                            // A file that is not valid JSON leaves the settings empty, and the
                            // next change overwrites it; the library keeps values in the
                            // platform's preferences store instead.
                            _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_filePath)) ?? _values;
                        }
                        catch (JsonException)
                        {
                        }
                    }
                }
                return _values;
            }
        }
    }
}
