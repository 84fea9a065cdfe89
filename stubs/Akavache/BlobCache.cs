// Stand-in for Akavache (not served on NuGet here): the four BlobCache stores the app uses,
// each a folder of JSON files under the app's data folder (InMemory keeps nothing on disk).
// GetObject throws KeyNotFoundException on a miss or an expired entry, as Akavache does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> Insert(string key, string json, DateTimeOffset? absoluteExpiration);
        IObservable<string> Get(string key);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Flush();
    }

    public static class BlobCache
    {
        static IBlobCache _localMachine, _userAccount, _secure, _inMemory;

        public static string ApplicationName { get; set; } = "Akavache";

        /// <summary>The app's data folder: LocalApplicationData, as on Android (the device sets it).</summary>
        static string Folder(string name) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), ApplicationName, "BlobCache", name);

        /// <summary>
        /// Does nothing in this stub, unlike Akavache, where it registers the services the caches
        /// need before first use.
        /// </summary>
        public static void EnsureInitialized() { }

        public static IBlobCache LocalMachine => _localMachine ??= new FileBlobCache(Folder("LocalMachine"));
        public static IBlobCache UserAccount => _userAccount ??= new FileBlobCache(Folder("UserAccount"));
        /// <summary>
        /// Kept as plain JSON files like the other stores in this stub, unlike Akavache, whose
        /// Secure store encrypts what it saves.
        /// </summary>
        public static IBlobCache Secure => _secure ??= new FileBlobCache(Folder("Secure"));
        public static IBlobCache InMemory => _inMemory ??= new FileBlobCache(null);
    }

    /// <summary>One store: entries in memory, written through to a JSON file per key when a folder is given.</summary>
    class FileBlobCache : IBlobCache
    {
        class Entry { public string Json; public DateTimeOffset? Expires; }

        readonly string _folder;
        readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        public FileBlobCache(string folder)
        {
            _folder = folder;
            if (folder == null || !Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var entry = JsonConvert.DeserializeObject<Entry>(File.ReadAllText(file));
                _entries[Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file))] = entry;
            }
        }

        string FileOf(string key) => Path.Combine(_folder, Uri.EscapeDataString(key) + ".json");

        public IObservable<Unit> Insert(string key, string json, DateTimeOffset? absoluteExpiration)
        {
            var entry = new Entry { Json = json, Expires = absoluteExpiration };
            lock (_entries)
            {
                _entries[key] = entry;
                if (_folder != null)
                {
                    Directory.CreateDirectory(_folder);
                    File.WriteAllText(FileOf(key), JsonConvert.SerializeObject(entry));
                }
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<string> Get(string key)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var entry) && (entry.Expires == null || entry.Expires > DateTimeOffset.Now))
                    return Observable.Return(entry.Json);
            }
            return Observable.Throw<string>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_entries)
            {
                _entries.Remove(key);
                if (_folder != null && File.Exists(FileOf(key))) File.Delete(FileOf(key));
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateAll()
        {
            lock (_entries)
            {
                foreach (var key in new List<string>(_entries.Keys)) Invalidate(key);
            }
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Does nothing here, since Insert and Invalidate have already written or deleted the
        /// files; Akavache's Flush waits until pending writes reach disk.
        /// </summary>
        public IObservable<Unit> Flush() => Observable.Return(Unit.Default);
    }

    public static class JsonSerializationMixin
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            cache.Insert(key, JsonConvert.SerializeObject(value, typeof(T), Settings), absoluteExpiration);

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key) =>
            cache.Get(key).Select(json => JsonConvert.DeserializeObject<T>(json, Settings));

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null) =>
            cache.GetOrFetchObject(key, () => fetchFunc().ToObservable(), absoluteExpiration);

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<IObservable<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null) =>
            cache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ =>
                fetchFunc().SelectMany(value => cache.InsertObject(key, value, absoluteExpiration).Select(__ => value)));

        public static IObservable<T> GetOrCreateObject<T>(this IBlobCache cache, string key, Func<T> fetchFunc, DateTimeOffset? absoluteExpiration = null) =>
            cache.GetOrFetchObject(key, () => Observable.Return(fetchFunc()), absoluteExpiration);

        public static IObservable<Unit> Invalidate(this IBlobCache cache, IEnumerable<string> keys)
        {
            foreach (var key in keys) cache.Invalidate(key);
            return Observable.Return(Unit.Default);
        }

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache cache, string key) => cache.Invalidate(key);
    }
}
