// Stand-in for the Akavache package (not served here): a key-value store with absolute expiry,
// persisted as one JSON file per cache under BlobCache.StorageFolder. Only the members the app calls.
// Each call does its work at once and delivers its result later, on the task pool.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    /// <summary>
    /// Holds keyed values with an optional absolute expiry in one dictionary per cache, read from
    /// that cache's JSON file when it is opened and rewritten in full after each change. A cache is
    /// reopened when StorageFolder changes. Expired entries are skipped on reads, and Vacuum drops
    /// them. The extension methods cast to JsonBlobCache, so they accept no other IBlobCache, and
    /// they hand results to observables that deliver on the task pool.
    /// </summary>
    public interface IBlobCache
    {
        IObservable<IEnumerable<string>> GetAllKeys();
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> Vacuum();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public class LoginInfo
    {
        public LoginInfo(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
    }

    public static class BlobCache
    {
        static JsonBlobCache localMachine, secure;

        /// <summary>The folder the caches live in, under the user's local app data (created when
        /// missing, never the working directory); tests point it at a private folder.</summary>
        public static string StorageFolder { get; set; } = Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AlnoTo", "BlobCache");

        public static IBlobCache LocalMachine => Open(ref localMachine, "localmachine.json");
        /// <summary>
        /// Unlike Akavache, whose Secure cache is encrypted, this one is a plain JSON file like
        /// LocalMachine.
        /// </summary>
        public static ISecureBlobCache Secure => Open(ref secure, "secure.json");

        static JsonBlobCache Open(ref JsonBlobCache cache, string file)
        {
            var path = Path.Combine(StorageFolder, file);
            if (cache == null || cache.Path != path)
                cache = new JsonBlobCache(path);
            return cache;
        }
    }

    class Entry
    {
        public JToken Value { get; set; }
        public DateTimeOffset? Expires { get; set; }
    }

    class JsonBlobCache : ISecureBlobCache
    {
        readonly object gate = new object();
        Dictionary<string, Entry> entries;

        public JsonBlobCache(string path)
        {
            Path = path;
            entries = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? new Dictionary<string, Entry>()
                : new Dictionary<string, Entry>();
        }

        public string Path { get; }

        static bool Alive(Entry entry) => entry.Expires == null || entry.Expires > DateTimeOffset.Now;

        void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllText(Path, JsonConvert.SerializeObject(entries));
        }

        public void Insert(string key, object value, DateTimeOffset? expires)
        {
            lock (gate)
            {
                entries[key] = new Entry { Value = value == null ? JValue.CreateNull() : JToken.FromObject(value), Expires = expires };
                Save();
            }
        }

        public T Get<T>(string key)
        {
            lock (gate)
            {
                if (!entries.TryGetValue(key, out var entry) || !Alive(entry))
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                return entry.Value.ToObject<T>();
            }
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (gate)
                return Observable.Return<IEnumerable<string>>(entries.Where(e => Alive(e.Value)).Select(e => e.Key).ToList(), TaskPoolScheduler.Default);
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (gate)
            {
                if (entries.Remove(key))
                    Save();
            }
            return Observable.Return(Unit.Default, TaskPoolScheduler.Default);
        }

        public IObservable<Unit> Vacuum()
        {
            lock (gate)
            {
                foreach (var key in entries.Where(e => !Alive(e.Value)).Select(e => e.Key).ToList())
                    entries.Remove(key);
                Save();
            }
            return Observable.Return(Unit.Default, TaskPoolScheduler.Default);
        }
    }

    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            ((JsonBlobCache)blobCache).Insert(key, value, absoluteExpiration);
            return Observable.Return(Unit.Default, TaskPoolScheduler.Default);
        }

        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
        {
            try
            {
                return Observable.Return(((JsonBlobCache)blobCache).Get<T>(key), TaskPoolScheduler.Default);
            }
            catch (KeyNotFoundException ex)
            {
                return Observable.Throw<T>(ex, TaskPoolScheduler.Default);
            }
        }

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache blobCache, string key) => blobCache.Invalidate(key);
    }

    public static class LoginMixin
    {
        const string LoginKey = "login:";

        public static IObservable<Unit> SaveLogin(this ISecureBlobCache blobCache, string user, string password, string host = "default", DateTimeOffset? absoluteExpiration = null)
            => blobCache.InsertObject(LoginKey + host, new LoginInfo(user, password), absoluteExpiration);

        public static IObservable<LoginInfo> GetLoginAsync(this ISecureBlobCache blobCache, string host = "default")
            => blobCache.GetObject<LoginInfo>(LoginKey + host);

        public static IObservable<Unit> EraseLogin(this ISecureBlobCache blobCache, string host = "default")
            => blobCache.Invalidate(LoginKey + host);
    }
}
