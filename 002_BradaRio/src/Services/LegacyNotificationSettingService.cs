/*
 * Reads notification settings stored under separate keys in the user-account blob cache and
 * exposes them as read-only properties, with HasLegacySettings telling whether the read succeeded.
 * The settings load synchronously in the constructor. PurgeLegacySettings deletes the keys and
 * clears the flag.
 */
using BradaRio.Services;
using Akavache;
using BradaRio.Models;
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Splat;

namespace BradaRio.Services
{
    public class LegacyNotificationSettingService : ILegacyNotificationSettingService, IEnableLogger
    {
        public bool HasLegacySettings { get; private set; }

        public bool NotificationsTimeslotEnable { get; private set; }
        public TimeSpan NotificationsTimeslotStart { get; private set; }
        public TimeSpan NotificationsTimeslotEnd { get; private set; }

        public bool EnableVibration { get; private set; }
        public bool EnableSound { get; private set; }
        public bool EnableCowSound { get; private set; }

        private const string SettingNotificationsEnableVibration = nameof(SettingNotificationsEnableVibration);
        private const string SettingNotificationsEnableAudio = nameof(SettingNotificationsEnableAudio);
        private const string SettingNotificationsEnableCowSound = nameof(SettingNotificationsEnableCowSound);
        /// <summary>
        /// Never read by LoadLegacySettings, but still removed by PurgeLegacySettings.
        /// </summary>
        private const string SettingNotificationsAlwaysShow = nameof(SettingNotificationsAlwaysShow);

        private const string SettingNotificationsTimeslotEnable = nameof(SettingNotificationsTimeslotEnable);
        private const string SettingNotificationsTimeslotStart = nameof(SettingNotificationsTimeslotStart);
        private const string SettingNotificationsTimeslotEnd = nameof(SettingNotificationsTimeslotEnd);

        public LegacyNotificationSettingService()
        {
            // Blocks the constructing thread until every cache read finishes; the inner awaits use
            // ConfigureAwait(false), so their continuations do not need that thread's context.
            LoadLegacySettings().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private async Task LoadLegacySettings()
        {
            try
            {
                // The reads run in order, and the first missing or unreadable key throws, which
                // leaves the properties read so far set while HasLegacySettings stays false.
                EnableVibration = await BlobCache.UserAccount.GetObject<bool>(SettingNotificationsEnableVibration).ToTask().ConfigureAwait(false);
                EnableSound = await BlobCache.UserAccount.GetObject<bool>(SettingNotificationsEnableAudio).ToTask().ConfigureAwait(false);
                EnableCowSound = await BlobCache.UserAccount.GetObject<bool>(SettingNotificationsEnableCowSound).ToTask().ConfigureAwait(false);

                NotificationsTimeslotEnable = await BlobCache.UserAccount.GetObject<bool>(SettingNotificationsTimeslotEnable).ToTask().ConfigureAwait(false);
                NotificationsTimeslotStart = await BlobCache.UserAccount.GetObject<TimeSpan>(SettingNotificationsTimeslotStart).ToTask().ConfigureAwait(false);
                NotificationsTimeslotEnd = await BlobCache.UserAccount.GetObject<TimeSpan>(SettingNotificationsTimeslotEnd).ToTask().ConfigureAwait(false);

                // Reached only when all six values were read.
                HasLegacySettings = true;
            }
            catch (Exception e)
            {
                // A missing key is treated as having no legacy settings, so the exception is only
                // logged.
                this.Log().Info(e, "No legacy settings are available");
            }
        }

        public async Task PurgeLegacySettings()
        {
            try
            {
                // Removes all seven keys in one call, including the one that is never loaded.
                await BlobCache.UserAccount.Invalidate(new[] 
                { 
                    SettingNotificationsEnableVibration,
                    SettingNotificationsEnableAudio,
                    SettingNotificationsEnableCowSound,

                    SettingNotificationsTimeslotEnable,
                    SettingNotificationsTimeslotStart,
                    SettingNotificationsTimeslotEnd,

                    SettingNotificationsAlwaysShow
                });

                // Any exception is swallowed, so on failure HasLegacySettings keeps its previous
                // value.
                HasLegacySettings = false;
            }
            catch { }
        }
    }
}
