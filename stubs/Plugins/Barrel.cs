// Stand-in for MonkeyCache.FileStore.Barrel: a file cache with expiry, one JSON file a key under cache/<ApplicationId> in the data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Plugins;

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        static readonly object gate = new object();

        Barrel()
        {
        }

        public static string ApplicationId { get; set; }

        public static Barrel Current { get; } = new Barrel();

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new Entry
            {
                Key = key,
                ExpirationDate = DateTime.UtcNow + expireIn,
                Data = JsonConvert.SerializeObject(data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore })
            };
            lock (gate)
            {
                File.WriteAllText(FileFor(key), JsonConvert.SerializeObject(entry, Formatting.Indented));
            }
        }

        /// <summary>
        /// Gives the stored data even when it has expired; default when the key is missing.
        /// </summary>
        public T Get<T>(string key)
        {
            var entry = Read(key);
            return entry == null ? default : JsonConvert.DeserializeObject<T>(entry.Data);
        }

        /// <summary>
        /// True when an entry is kept for the key, expired or not.
        /// </summary>
        public bool Exists(string key) => Read(key) != null;

        /// <summary>
        /// True when the entry has expired or is missing.
        /// </summary>
        public bool IsExpired(string key)
        {
            var entry = Read(key);
            return entry == null || entry.ExpirationDate < DateTime.UtcNow;
        }

        public void Empty(params string[] key)
        {
            lock (gate)
            {
                foreach (var k in key)
                    File.Delete(FileFor(k));
            }
        }

        public void EmptyAll()
        {
            lock (gate)
            {
                foreach (var file in Directory.GetFiles(Folder))
                    File.Delete(file);
            }
        }

        static Entry Read(string key)
        {
            lock (gate)
            {
                var file = FileFor(key);
                return File.Exists(file) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(file)) : null;
            }
        }

        static string Folder
        {
            get
            {
                var path = Path.Combine(DataFolder.Path, "cache", ApplicationId);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Keys are request paths, so the file name is the key's SHA-256 in hex.
        /// </summary>
        static string FileFor(string key)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                return Path.Combine(Folder, BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant() + ".json");
            }
        }

        class Entry
        {
            public string Key { get; set; }

            public DateTime ExpirationDate { get; set; }

            public string Data { get; set; }
        }
    }
}
