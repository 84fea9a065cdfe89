/*
 * Read helpers for IKeyValueStoreService that treat a KeyNotFoundException from GetAsync as a
 * missing key, while any other exception from the store still propagates. One helper creates and
 * stores a value on a miss. The other two return a fallback without writing.
 */
using BradaRio.Core.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradaRio.Core.Extensions
{
    public static class KeyValueStoreExtensions
    {
        public static async Task<T> GetOrCreateObject<T>(this IKeyValueStoreService store, string key, System.Func<T> createFunc)
        {
            try
            {
                return await store.GetAsync<T>(key).ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                // The factory runs only on a miss; if InsertAsync throws, the exception propagates
                // and the new object is not returned.
                var obj = createFunc.Invoke();

                await store.InsertAsync<T>(key, obj).ConfigureAwait(false);

                return obj;
            }
        }

        public static async Task<T> GetObjectOrDefault<T>(this IKeyValueStoreService store, string key)
        {
            try
            {
                return await store.GetAsync<T>(key).ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                // Gives null for reference types and zero for numbers, which looks the same as a
                // stored value of that kind.
                return default(T);
            }
        }

        public static async Task<T> GetObjectOrDefault<T>(this IKeyValueStoreService store, string key, T @default)
        {
            try
            {
                return await store.GetAsync<T>(key).ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                return @default;
            }
        }
    }
}
