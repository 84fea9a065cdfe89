/*
 * Keeps the push-notification settings of this installation in the key-value store and mirrors
 * them to the API for the selected company. LoadSettings reads them and takes over the older
 * format once. StoreAsync writes them and refreshes CurrentSettings. RegisterAsync posts them the
 * first time, keeping the returned installation id, and puts them under that id afterwards.
 * UnregisterAsync deletes the registration while a company is being deselected.
 * SetPlatformSettings, TryRegisterAsync and UnregisterAsync hold a one-slot semaphore around their
 * load-change-save, and the Request/Release pair lets callers take the same lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Core;
using BradaRio.Core.Extensions;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Models;
using BradaRio.Utilities;
using Splat;

namespace BradaRio.Services
{
    /// <summary>
    /// This installation's push-notification settings, kept in the key-value store and registered
    /// with the API for the selected company: created once, then updated under the installation id
    /// the API returned. Load-change-save sequences hold the exclusive access.
    /// </summary>
    public class NotificationsSettingsService : IEnableLogger
    {
        private readonly ILegacyNotificationSettingService _legacySettings;
        private readonly IAuthenticationService _authenticationService;
        private readonly IBradaRioApiServiceFactory _apiServiceFactory;
        private readonly IKeyValueStoreService _keyValueStore;
        private readonly IAnalyticsService _analyticsService;
        /// <summary>
        /// One slot and not re-entrant: code already holding it must not call SetPlatformSettings,
        /// TryRegisterAsync or UnregisterAsync, or it waits for itself forever.
        /// </summary>
        private readonly SemaphoreSlim _exclusiveAccess = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Starts as an empty object, without the default behaviour, until LoadSettings or
        /// StoreAsync replaces it.
        /// </summary>
        public NotificationSettingsDto CurrentSettings { get; private set; } = new NotificationSettingsDto();

        public NotificationsSettingsService(ILegacyNotificationSettingService legacySettings,
            IAuthenticationService authenticationService,
            IAuthorizationService authorizationService,
            IBackgroundSyncService backgroundSyncService,
            IBradaRioApiServiceFactory apiServiceFactory,
            PhysicalGroupsService physicalGroupsService,
            IUserGuiService userGuiService,
            IKeyValueStoreService keyValueStore,
            INativeNotifications nativeNotifications,
            IAnalyticsService analyticsService)
        {
            _legacySettings = legacySettings;
            _authenticationService = authenticationService;
            _apiServiceFactory = apiServiceFactory;
            _keyValueStore = keyValueStore;
            _analyticsService = analyticsService;

            // The registration belongs to the company, so it is removed before the company goes.
            authenticationService.OnDeselectingCompany += (sender, args) => args.WaitUntilTheseTasksFinishedSuccesfully.Add(UnregisterAsync());

            // Fills CurrentSettings from the store without waiting and without the lock; until it
            // finishes, the empty default above is what callers see.
            _ = LoadSettings();
        }

        /// <summary>
        /// Pairs with ReleaseExclusiveAccess so a caller can hold the lock the methods below use;
        /// each Request needs exactly one Release, best in a finally.
        /// </summary>
        public Task RequestExclusiveAccess() => _exclusiveAccess.WaitAsync();

        public void ReleaseExclusiveAccess() => _exclusiveAccess.Release();

        /// <summary>
        /// The stored settings, or new defaults; settings of the older format are taken over once.
        /// </summary>
        public async Task<NotificationSettingsDto> LoadSettings()
        {
            // When the key holds no value, fresh settings with the default behaviour are used.
            var settings = await _keyValueStore.GetObjectOrDefault<NotificationSettingsDto>(Constants.NotificationSettingsKey).ConfigureAwait(false)
                ?? new NotificationSettingsDto { NotificationBehavior = Constants.NotificationBehavior };

            if (_legacySettings.HasLegacySettings)
            {
                if (_legacySettings.NotificationsTimeslotEnable)
                {
                    // The legacy start and end are local times of day; they are put on today's
                    // date, turned to UTC, and only the hour is kept, as text. At UTC+2, 22:30
                    // local gives "20".
                    settings.TimeWindowHourStart = $"{(DateTime.Today + _legacySettings.NotificationsTimeslotStart).ToUniversalTime().Hour}";
                    settings.TimeWindowHourEnd = $"{(DateTime.Today + _legacySettings.NotificationsTimeslotEnd).ToUniversalTime().Hour}";
                }
                // Sound plus cow sound gives the cow sound, sound alone gives "default", and no
                // sound gives null.
                settings.Sound = _legacySettings.EnableSound ? (_legacySettings.EnableCowSound ? Constants.DefaultCowSound : "default") : null;

                // Storing before purging keeps the migrated values if the purge throws.
                await StoreAsync(settings).ConfigureAwait(false);
                await _legacySettings.PurgeLegacySettings().ConfigureAwait(false);
            }

            CurrentSettings = settings;
            return settings;
        }

        /// <summary>
        /// Stores, then registers, without taking the lock itself; a caller that needs the
        /// load-change-save to be exclusive wraps it in RequestExclusiveAccess and
        /// ReleaseExclusiveAccess.
        /// </summary>
        public async Task SaveSettings(NotificationSettingsDto settings)
        {
            await StoreAsync(settings).ConfigureAwait(false);
            await RegisterAsync(settings).ConfigureAwait(false);
        }

        public async Task SetPlatformSettings(string platform, string token)
        {
            await RequestExclusiveAccess().ConfigureAwait(false);
            try
            {
                // Reloaded under the lock so the change starts from the stored state, not from an
                // older copy.
                var settings = await LoadSettings().ConfigureAwait(false);
                settings.Platform = platform;
                settings.DeviceToken = token;
                await StoreAsync(settings).ConfigureAwait(false);
                await RegisterAsync(settings).ConfigureAwait(false);
            }
            finally
            {
                ReleaseExclusiveAccess();
            }
        }

        public async Task TryRegisterAsync()
        {
            await RequestExclusiveAccess().ConfigureAwait(false);
            try
            {
                await RegisterAsync(await LoadSettings().ConfigureAwait(false)).ConfigureAwait(false);
            }
            finally
            {
                ReleaseExclusiveAccess();
            }
        }

        private async Task StoreAsync(NotificationSettingsDto settings)
        {
            // CurrentSettings is set before the write, so it shows the new values even if the
            // write fails.
            CurrentSettings = settings;
            await _keyValueStore.InsertAsync(Constants.NotificationSettingsKey, settings).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the settings to the API; needs a device token and a selected company. Failures
        /// are logged and leave the registration for the next sync.
        /// </summary>
        private async Task RegisterAsync(NotificationSettingsDto settings)
        {
            // Without a token or a company nothing is sent and no sync time is recorded; the
            // stored settings wait for a later TryRegisterAsync.
            if (string.IsNullOrEmpty(settings.DeviceToken) || !_authenticationService.IsCompanySelected)
            {
                return;
            }

            try
            {
                // Set on the object itself, so the version is also kept the next time the settings
                // are stored.
                settings.AppVersion = AppVersionUtil.AppVersion?.ToString();
                var api = await _apiServiceFactory.GetInstance().ConfigureAwait(false);
                if (settings.InstallationId == null)
                {
                    // First registration: the API's installation id is stored right away, so later
                    // calls update with PUT instead of posting again.
                    settings.InstallationId = (await api.PostNotificationSettings(settings).ConfigureAwait(false)).InstallationId;
                    await StoreAsync(settings).ConfigureAwait(false);
                }
                else
                {
                    await api.PutNotificationSettings(settings.InstallationId, settings).ConfigureAwait(false);
                }

                await _keyValueStore.InsertAsync(Constants.CacheKeyLastNotificationSettingsSync, DateTime.UtcNow).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so SaveSettings and SetPlatformSettings finish
                // normally after a failed registration.
                this.Log().Warn(ex, "Could not register the notification settings");
                _analyticsService.Track("NotificationSettingsError", ("Exception", ex.GetType().Name), ("Message", ex.Message));
            }
        }

        private async Task UnregisterAsync()
        {
            await RequestExclusiveAccess().ConfigureAwait(false);
            try
            {
                var settings = await LoadSettings().ConfigureAwait(false);
                if (settings.InstallationId == null)
                {
                    // Nothing registered: nothing is deleted and the last-sync time stays; the
                    // finally still releases the lock.
                    return;
                }

                try
                {
                    var api = await _apiServiceFactory.GetInstance().ConfigureAwait(false);
                    await api.DeleteNotificationSettings(settings.InstallationId).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // A failed delete is only logged; the local id is cleared anyway, so the next
                    // registration posts a new one.
                    this.Log().Warn(ex, "Could not remove the notification settings");
                }

                settings.InstallationId = null;
                await StoreAsync(settings).ConfigureAwait(false);
                await _keyValueStore.ClearAsync(Constants.CacheKeyLastNotificationSettingsSync).ConfigureAwait(false);
            }
            finally
            {
                ReleaseExclusiveAccess();
            }
        }
    }
}
