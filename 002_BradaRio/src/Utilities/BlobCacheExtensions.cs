/*
 * Reads a cached object by key, returning the supplied default whenever the read throws, whether
 * for a missing key or any other failure.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace BradaRio.Utilities
{
    public static class BlobCacheExtensions
    {
        public static async Task<T> GetObjectOrDefault<T>(this IBlobCache blobCache, string key, T defaultValue = default(T))
        {
            try
            {
                return await blobCache.GetObject<T>(key);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
