// Stand-in for Plugin.Settings.Abstractions.ISettings: the key/value store the app's Settings class reads and writes.
using System;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);

        string GetValueOrDefault(string key, string defaultValue);

        decimal GetValueOrDefault(string key, decimal defaultValue);

        DateTime GetValueOrDefault(string key, DateTime defaultValue);

        /// <summary>
        /// These return nothing, whereas the library's return bool.
        /// </summary>
        void AddOrUpdateValue(string key, bool value);

        void AddOrUpdateValue(string key, string value);

        void AddOrUpdateValue(string key, decimal value);

        void AddOrUpdateValue(string key, DateTime value);

        void Clear();
    }
}
