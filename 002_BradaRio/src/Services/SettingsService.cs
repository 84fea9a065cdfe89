using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BradaRio.Core.Extensions;
using BradaRio.Core.Interfaces;
using Splat;

namespace BradaRio.Services
{
    /// <summary>
    /// The app's own settings, each kept under its key in the key-value store. A change is
    /// announced with its key and new value.
    /// </summary>
    public class SettingsService
    {
        public event EventHandler<KeyValuePair<string, object>> OnSettingChanged;

        private static IKeyValueStoreService Store => Locator.Current.GetService<IKeyValueStoreService>();

        public T GetSetting<T>(string key, T @default)
        {
            return Task.Run(() => Store.GetObjectOrDefault(key, @default)).GetAwaiter().GetResult();
        }

        public void SetSetting<T>(string key, T value)
        {
            Task.Run(() => Store.InsertAsync(key, value)).GetAwaiter().GetResult();
            OnSettingChanged?.Invoke(this, new KeyValuePair<string, object>(key, value));
        }
    }
}
