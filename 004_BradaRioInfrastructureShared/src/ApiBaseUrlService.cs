/*
 * Keeps the currently selected API environment (alias, base URL and AAD B2C client id), chosen
 * from a fixed table. At construction it restores the alias saved in the key-value store, and it
 * persists changes made through SetBaseApiUrl. Restoration runs on a background task, so callers
 * should await WaitForInitialized before reading the current values, which are null until then. A
 * missing, unknown or unreadable saved alias falls back to the table's first entry. Changes raise
 * OnBaseApiUrlchanged after the fields are updated.
 */
using BradaRio.Core.Extensions;
using System;
using BradaRio.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRio.Infrastructure.Shared
{
    public class ApiBaseUrlService : IApiBaseUrlService
    {
        /// <summary>
        /// Entry 0 is the default used whenever a lookup fails. The emulator entry's URL is read
        /// from the BRADARIO_LOCAL_API_URL environment variable once, when the list is built, with
        /// a fixed fallback if the variable is unset.
        /// </summary>
        public static IReadOnlyList<(string Alias, string ApiUrl, string AADB2CclientId)> AvailableApiUrls { get; } = new List<(string Alias, string ApiUrl, string AADB2CclientId)>()
        {
            ("Production", "https://sensor.prod-herd.example/bradario.api", "<PRODUCTION_AADB2C_CLIENT_ID>"),
            ("Production-01", "https://sensor-01.prod-herd.example/bradario.api", "<PRODUCTION_AADB2C_CLIENT_ID>"),
            ("Test", "https://sensor.test-herd.example/bradario.api", "<TEST_AADB2C_CLIENT_ID>"),
            ("Test-01", "https://sensor-01.test-herd.example/bradario.api", "<TEST_AADB2C_CLIENT_ID>"),
            ("Beta", "https://sensor.beta-herd.example/bradario.api", "<BETA_AADB2C_CLIENT_ID>"),
            ("Beta-01", "https://sensor-01.beta-herd.example/bradario.api", "<BETA_AADB2C_CLIENT_ID>"),
            ("Dev", "https://sensor.dev-herd.example/bradario.api", "<DEV_AADB2C_CLIENT_ID>"),
            ("DeveloperLocalEmulator", Environment.GetEnvironmentVariable("BRADARIO_LOCAL_API_URL") ?? "https://10.0.2.2/bradario.api", "<DEV_AADB2C_CLIENT_ID>")
        }.AsReadOnly();

        /// <summary>
        /// Tuple element names exist only at compile time, so the static list satisfies the
        /// interface's lowercase-named signature unchanged.
        /// </summary>
        IReadOnlyList<(string alias, string apiUrl, string aadB2CclientId)> IApiBaseUrlService.AvailableApiUrls => AvailableApiUrls;

        private readonly IKeyValueStoreService _keyValueStore;

        public Task WaitForInitialized { get; private set; }

        private string _currentAlias;

        private string _currentBaseApiUrl;
        public string CurrentBaseApiUrl => _currentBaseApiUrl;

        /// <summary>
        /// Drops the "/bradario.api" segment from the API URL to give the site root; reading it
        /// before initialization throws, because the URL is still null.
        /// </summary>
        public string CurrentBaseWebsiteUrl => CurrentBaseApiUrl.Replace("/bradario.api", "");

        private string _currentAADB2CclientId;
        public string CurrentAADB2CclientId => _currentAADB2CclientId;

        public bool IgnoreSsl => _currentAlias == "DeveloperLocalEmulator";

        /// <summary>
        /// Matches by substring: "Dev", "DeveloperLocalEmulator", "Test" and "Test-01" give true,
        /// while the Production and Beta aliases give false.
        /// </summary>
        public bool ADB2C_Dev=>_currentAlias.Contains("Dev")|| _currentAlias.Contains("Test");

        public event EventHandler OnBaseApiUrlchanged;

        public ApiBaseUrlService(IKeyValueStoreService keyValueStore)
        {
            string defaultUrl = AvailableApiUrls[0].ApiUrl;

            string defaultAADB2CclientId = AvailableApiUrls[0].AADB2CclientId;

            string defaultAlias = AvailableApiUrls[0].Alias;


            _keyValueStore = keyValueStore;

            // see if we read it from the disk
            var tcs = new TaskCompletionSource<bool>();
            WaitForInitialized = tcs.Task;

            Task.Run(async () =>
            {
                try
                {
                    // Only the alias is restored; the URL and client id always come from the
                    // current table, so a change to the table takes effect on the next start.
                    _currentAlias = await _keyValueStore.GetObjectOrDefault("ApiUrlAlias", (string)null).ConfigureAwait(false);
                    if (_currentAlias != null) 
                    { 
                        var (Alias, ApiUrl, AADB2CclientId) =AvailableApiUrls.FirstOrDefault(x => x.Alias == _currentAlias);

                        // FirstOrDefault yields a default tuple with a null Alias when the saved
                        // alias is no longer in the table.
                        if (Alias != null)
                        {
                            _currentBaseApiUrl = ApiUrl;
                            _currentAADB2CclientId = AADB2CclientId;
                        }
                        else // if an old Url is retrieved, use the default 
                        {
                            _currentBaseApiUrl = defaultUrl;
                            _currentAADB2CclientId = defaultAADB2CclientId;
                            _currentAlias = defaultAlias;
                        }
                    }
                    else
                    {
                        _currentBaseApiUrl = defaultUrl;
                        _currentAADB2CclientId = defaultAADB2CclientId;
                        _currentAlias = defaultAlias;
                    }

                }
                catch
                {
                    _currentBaseApiUrl = defaultUrl;
                    _currentAADB2CclientId = defaultAADB2CclientId;
                    _currentAlias = defaultAlias;
                }

                // This runs outside the try block above. The completion source is set in the
                // finally block, so WaitForInitialized completes even if the insert throws.
                try
                {
                    // Only the URL string is written here; the alias key is written by
                    // SetBaseApiUrl.
                    await _keyValueStore.InsertAsync("ApiUrlAsString", _currentBaseApiUrl);
                }
                finally
                {
                    tcs.TrySetResult(true);
                }
            });
        }

        /// <summary>
        /// An unmatched URL leaves foundIndex at 0, so it selects the first entry instead of
        /// failing.
        /// </summary>
        public void SetBaseApiUrl(string url)
        {
            int foundIndex = 0;
            // find the index of the url
            for (int i = 0; i < AvailableApiUrls.Count; i++)
            {
                if (AvailableApiUrls[i].ApiUrl == url)
                {
                    foundIndex = i;
                    break;
                }
            }
            _currentBaseApiUrl = AvailableApiUrls[foundIndex].ApiUrl;
            _currentAlias = AvailableApiUrls[foundIndex].Alias;
            _currentAADB2CclientId = AvailableApiUrls[foundIndex].AADB2CclientId;

            // Both inserts are started without being awaited, so the event below can fire before
            // they finish, and their errors are not seen here.
            _keyValueStore.InsertAsync("ApiUrlAlias", _currentAlias);
            _keyValueStore.InsertAsync("ApiUrlAsString", AvailableApiUrls[foundIndex].ApiUrl);

            OnBaseApiUrlchanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
