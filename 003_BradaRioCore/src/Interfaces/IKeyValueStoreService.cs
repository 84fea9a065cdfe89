/*
 * Asynchronous typed key-value store; KeyValueStoreExtensions expects GetAsync to throw
 * KeyNotFoundException for missing keys.
 */
using System.Threading.Tasks;

namespace BradaRio.Core.Interfaces
{
    public interface IKeyValueStoreService
    {
        Task InsertAsync<T>(string key, T value);

        Task<T> GetAsync<T>(string key);

        Task ClearAsync(string key);

        Task ClearAllAsync();
    }
}
