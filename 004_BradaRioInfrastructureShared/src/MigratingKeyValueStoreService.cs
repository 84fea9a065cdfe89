/*
 * Reads from a primary key-value store, falling back to older stores and copying any value they
 * return into the primary. A read tries the current store first. On a not-found error it tries
 * each fallback in array order, and the first hit is written to the current store before being
 * returned. Writes go only to the current store, while invalidation is applied to the current
 * store and to every fallback.
 */
using System;
using BradaRio.Core;
using BradaRio.Core.Interfaces;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace BradaRio.Infrastructure.Shared
{
    public sealed class MigratingKeyValueStoreService : IKeyValueStoreService
    {
        private readonly IKeyValueStoreService _currentStore;
        /// <summary>
        /// Searched in array order, so earlier entries win. An empty array makes a miss in the
        /// current store rethrow at once.
        /// </summary>
        private readonly IKeyValueStoreService[] _fallbackStores;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MigratingKeyValueStoreService(IKeyValueStoreService currentStore, params IKeyValueStoreService[] fallbackStores)
        {
            _currentStore = currentStore;
            _fallbackStores = fallbackStores;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<T> GetValueAsync<T>(string key)
        {
            try
            {
                return await _currentStore.GetValueAsync<T>(key).ConfigureAwait(false);
            }
            catch (BradaRioException kse) when (kse.Code == ErrorCode.StorageKeyNotFound)
            {
                foreach (var store in _fallbackStores)
                {
                    try
                    {
                        var val = await store.GetValueAsync<T>(key).ConfigureAwait(false);
                        // Copying the value into the current store migrates it, so the next read
                        // hits there without consulting the fallbacks.
                        await SetValueAsync(key, val).ConfigureAwait(false);
                        return val;
                    }
                    catch (BradaRioException kse2) when (kse2.Code == ErrorCode.StorageKeyNotFound)
                    {
                        continue;
                    }
                }

                // Rethrows the current store's original not-found exception when no fallback holds
                // the key either.
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task SetValueAsync<T>(string key, T value)
        {
            await _currentStore.SetValueAsync<T>(key, value).ConfigureAwait(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task InvalidateAsync(string key)
        {
            // Set when any store removes the key. Per-store not-found errors are swallowed so that
            // every store is still visited.
            var found = false;
            try
            {
                await _currentStore.InvalidateAsync(key).ConfigureAwait(false);
                found = true;
            }
            catch (BradaRioException kse) when (kse.Code == ErrorCode.StorageKeyNotFound)
            {
            }

            // Removes the key from every fallback store that holds it, so no stale copy remains.
            foreach (var store in _fallbackStores)
            {
                try
                {
                    await store.InvalidateAsync(key).ConfigureAwait(false);
                    found = true;
                }
                catch (BradaRioException kse) when (kse.Code == ErrorCode.StorageKeyNotFound)
                {
                    continue;
                }
            }

            if (found)
            {
                return;
            }

            // Reached only when the current store and all fallbacks reported the key missing.
            throw new BradaRioException(ErrorCode.StorageKeyNotFound, $"No item found with key {key}");
        }
    }
}
