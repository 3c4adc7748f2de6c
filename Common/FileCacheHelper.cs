/*
 * Keeps an expiring key/value cache in one static dictionary and mirrors each entry to a JSON file
 * chosen per entry, by default FileCache.json under the application base directory. The static
 * constructor loads the default file, and LoadFromFile adds entries from other files. Set writes
 * through to the entry's file, Get reads memory only, and Remove and Clear update the files as
 * well. Every operation takes the same lock, and the files set remembers each path seen so that
 * Clear can delete them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common
{
    /// <summary>
    /// 带过期时间的缓存，内存中保存一份，同时写入JSON文件（相对路径相对于程序目录）
    /// </summary>
    public static class FileCacheHelper
    {
        private const string DefaultFile = "FileCache.json";
        private static readonly object locker = new object();
        /// <summary>
        /// Keyed by cache key across all files. Each key belongs to the file named in its entry,
        /// and a later Set with another file moves the key to that file.
        /// </summary>
        private static readonly Dictionary<string, CacheItem> items = new Dictionary<string, CacheItem>();
        private static readonly HashSet<string> files = new HashSet<string>();

        private class CacheItem
        {
            /// <summary>
            /// Stored as a JToken so one dictionary can hold values of any type, and Get&lt;T&gt;
            /// converts on read.
            /// </summary>
            public JToken Value { get; set; }
            public DateTime Expire { get; set; }
            /// <summary>
            /// Not serialized; LoadFromFile restores it from the path it read.
            /// </summary>
            [JsonIgnore]
            public string File { get; set; }
        }

        static FileCacheHelper()
        {
            // An exception here, such as malformed JSON in the default file, surfaces as a
            // TypeInitializationException and leaves the class unusable.
            LoadFromFile(DefaultFile);
        }

        /// <summary>
        /// 读入缓存文件中未过期的项
        /// </summary>
        public static void LoadFromFile(string file)
        {
            string path = FullPath(file);
            lock (locker)
            {
                // Registered even when the file does not exist, so a later Clear still deletes it
                // once it has been created.
                files.Add(path);
                if (!System.IO.File.Exists(path))
                    return;
                var loaded = JsonConvert.DeserializeObject<Dictionary<string, CacheItem>>(System.IO.File.ReadAllText(path));
                foreach (var kv in loaded ?? new Dictionary<string, CacheItem>())
                {
                    // Expired entries are skipped, and a loaded key replaces any in-memory entry
                    // with the same key.
                    if (kv.Value.Expire > DateTime.Now)
                    {
                        kv.Value.File = path;
                        items[kv.Key] = kv.Value;
                    }
                }
            }
        }

        /// <summary>
        /// 取缓存，不存在或已过期返回null(default)
        /// </summary>
        public static T Get<T>(string key)
        {
            lock (locker)
            {
                CacheItem item;
                if (!items.TryGetValue(key, out item))
                    return default(T);
                // An expired entry is dropped from memory only. Its copy in the file stays until
                // that file is next saved, and loading skips it anyway.
                if (item.Expire <= DateTime.Now)
                {
                    items.Remove(key);
                    return default(T);
                }
                return item.Value.ToObject<T>();
            }
        }

        public static void Set<T>(string key, T value, TimeSpan expiration, string file = null)
        {
            string path = FullPath(file ?? DefaultFile);
            lock (locker)
            {
                files.Add(path);
                // Expiry is absolute: an expiration of 10 minutes set at 09:00 expires at 09:10. A
                // null value is stored as JSON null.
                items[key] = new CacheItem { Value = value == null ? JValue.CreateNull() : JToken.FromObject(value), Expire = DateTime.Now + expiration, File = path };
                Save(path);
            }
        }

        /// <summary>
        /// 移除一项缓存（内存和缓存文件）
        /// </summary>
        public static void Remove(string key)
        {
            lock (locker)
            {
                CacheItem item;
                if (items.TryGetValue(key, out item))
                {
                    items.Remove(key);
                    // Rewrites only the file that owned the removed entry.
                    Save(item.File);
                }
            }
        }

        /// <summary>
        /// 清空内存和缓存文件
        /// </summary>
        public static void Clear()
        {
            lock (locker)
            {
                items.Clear();
                foreach (var path in files)
                {
                    if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                }
            }
        }

        private static void Save(string path)
        {
            // Rebuilds the file from the in-memory entries owned by that path. Callers must hold
            // the lock, because this enumerates the shared dictionary.
            var content = items.Where(kv => kv.Value.File == path).ToDictionary(kv => kv.Key, kv => kv.Value);
            System.IO.File.WriteAllText(path, JsonConvert.SerializeObject(content, Formatting.Indented));
        }

        private static string FullPath(string file)
        {
            // Path.Combine returns a rooted file argument unchanged, so absolute paths are used as
            // given.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }
    }
}
