/*
 * Persists serializable values under string keys in Akavache's shared BlobCache stores, and
 * serializes every read, write and invalidation on one semaphore per instance. Writes go only to
 * the UserAccount cache and are flushed right away. Reads fall back across UserAccount,
 * LocalMachine and Secure, in that order. Clears invalidate the key in all four caches, including
 * InMemory.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using Akavache;
using Splat;
using System.Threading;
using System.Reactive.Linq;

namespace BradaRio.Infrastructure.Shared
{
    public class AkavacheKeyValueStoreService : IKeyValueStoreService, IEnableLogger
    {
        /// <summary>
        /// Runs once before the type is first used; the application name is set before
        /// EnsureInitialized so the caches are opened under that name.
        /// </summary>
        static AkavacheKeyValueStoreService()
        {
            BlobCache.ApplicationName = "BradaRio";
            BlobCache.EnsureInitialized();
        }

        /// <summary>
        /// An initial and maximum count of one makes this a mutex that can be held across await;
        /// each method releases it in finally, so a failing cache call cannot leave it held.
        /// </summary>
        SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        public AkavacheKeyValueStoreService()
        {
            this.Log().Debug("AkavacheKeyValueStoreService Initialized");
        }

        public async Task InsertAsync<T>(string key, T value)
        {
            // add semaphore to ensure one object can only be added at a single time, otherwise there are some issues flushing
            // after adding the object
            await _lock.WaitAsync().ConfigureAwait(false);

            try
            {
                // from Akavache Docs
                // https://github.com/reactiveui/Akavache/blob/main/docs/CodeWalkthrough/4CachingPOCOtypes.md
                await BlobCache.UserAccount.InsertObject(key, value);
                await BlobCache.UserAccount.Flush();
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// A lookup that throws in UserAccount or LocalMachine is swallowed and the next cache is
        /// tried; only an exception from the Secure lookup reaches the caller. InMemory is not read
        /// here, although ClearAsync clears it.
        /// </summary>
        public async Task<T> GetAsync<T>(string key)
        {
            await _lock.WaitAsync().ConfigureAwait(false);

            try
            {
                try
                {
                    return await BlobCache.UserAccount.GetObject<T>(key);
                }
                catch { }

                try
                {
                    return await BlobCache.LocalMachine.GetObject<T>(key);
                }
                catch { }

                return await BlobCache.Secure.GetObject<T>(key);
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task ClearAsync(string key)
        {
            // Clear the key from the caches
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Invalidations run one after another, so if one throws, the caches after it still
                // hold the key.
                await BlobCache.UserAccount.Invalidate(key);
                await BlobCache.LocalMachine.Invalidate(key);
                await BlobCache.InMemory.Invalidate(key);
                await BlobCache.Secure.Invalidate(key);
            }
            finally
            {
                _lock.Release();
            }
        }

        public async Task ClearAllAsync()
        {
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                await BlobCache.UserAccount.InvalidateAll();
                await BlobCache.LocalMachine.InvalidateAll();
                await BlobCache.InMemory.InvalidateAll();
                await BlobCache.Secure.InvalidateAll();
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
