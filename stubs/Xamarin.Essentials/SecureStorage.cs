// Stand-in for Xamarin.Essentials.SecureStorage: values kept in securestorage.json under the data folder, read and written on each call.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values sit in plain JSON text here; Xamarin.Essentials keeps them encrypted by the
    /// platform's secure store.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
            {
                Load().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        /// <summary>
        /// A null value is stored here, whereas Xamarin.Essentials throws ArgumentNullException.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }

        public static void RemoveAll()
        {
            lock (gate)
            {
                Save(new Dictionary<string, string>());
            }
        }

        static string FilePath => Path.Combine(DataFolder.Path, "securestorage.json");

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
