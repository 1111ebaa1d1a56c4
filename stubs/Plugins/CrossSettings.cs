// Stand-in for Plugin.Settings.CrossSettings: values kept as text in settings.json under the data folder, read and written on each call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Plugins;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>
    /// Every value shares the one settings.json, whereas the library lets each call name a separate
    /// preference file.
    /// </summary>
    class FileSettings : ISettings
    {
        static readonly object gate = new object();

        public bool GetValueOrDefault(string key, bool defaultValue) =>
            Get(key, defaultValue, bool.Parse);

        public string GetValueOrDefault(string key, string defaultValue) =>
            Get(key, defaultValue, s => s);

        public decimal GetValueOrDefault(string key, decimal defaultValue) =>
            Get(key, defaultValue, s => decimal.Parse(s, CultureInfo.InvariantCulture));

        public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
            Get(key, defaultValue, s => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public void AddOrUpdateValue(string key, bool value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public void AddOrUpdateValue(string key, string value) => Set(key, value);

        public void AddOrUpdateValue(string key, decimal value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public void AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));

        public void Clear()
        {
            lock (gate)
            {
                Save(new Dictionary<string, string>());
            }
        }

        static T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var text) ? parse(text) : defaultValue;
            }
        }

        /// <summary>
        /// A null value removes the key, so reads give the default again.
        /// </summary>
        static void Set(string key, string text)
        {
            lock (gate)
            {
                var values = Load();
                if (text == null)
                    values.Remove(key);
                else
                    values[key] = text;
                Save(values);
            }
        }

        static string FilePath => Path.Combine(DataFolder.Path, "settings.json");

        static Dictionary<string, string> Load()
        {
            var file = FilePath;
            if (!File.Exists(file))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
