/*
 * Shared string keys, notification channel ids and display names, default notification levels,
 * colour codes and a few numeric settings, held as constants. NotificationSettingsDto takes its
 * initial HeatLevel, HealthLevel, GroupAlertLevel, Sound and TransitionAlertNotificationHour from
 * here. The only member computed at run time is DefaultTransitionAlertsHourUtc, which turns a
 * fixed local hour into today's UTC hour.
 */
using System;

namespace BradaRio.Core
{
    /// <summary>
    /// Being const, these values are copied into calling assemblies at compile time, so a change
    /// only takes effect once those assemblies are rebuilt. DefaultTransitionAlertsHourUtc is the
    /// exception and is evaluated on each access.
    /// </summary>
    public static class Constants
    {
        public const string CacheApplicationName = "BradaRio";
        public const string CacheKeyApiUrlAlias = "ApiUrlAlias";
        public const string CacheKeyApiUrlAsString = "ApiUrlAsString";
        public const string CacheKeyCurrentUserSecurity = "CurrentUserSecurity";
        public const string CacheKeyLastSync = "LastSync";
        public const string CacheKeyLastAnimalsSync = "LastAnimalsSync";
        public const string CacheKeyLastDevicesSync = "LastDevicesSync";
        public const string CacheKeyLastNotificationSettingsSync = "LastNotificationSettingsSync";
        public const string CacheKeyDemoMode = "DemoMode";
        public const string CacheKeyIsRegularUser = "IsRegularUser";

        public const string SettingFahrenheitEnabled = "SettingFahrenheitEnabled";
        public const string SettingShowAnimalName = "SettingShowAnimalName";
        public const string SettingShowActivityOnActivityChart = "SettingShowActivityOnActivityChart";
        public const string SettingDemoUserHasDetailsEntered = "SettingDemoUserHasDetailsEntered";

        public const string GroupsSettingIsAllSelected = "GroupsSettingIsAllSelected";
        public const string GroupsSettingIsNotInGroupSelected = "GroupsSettingIsNotInGroupSelected";

        public const string NotificationSettingsKey = "NotificationSettingsDto";

        public const string AndroidGmsPermissionBindNetworkTaskService = "com.google.android.gms.permission.BIND_NETWORK_TASK_SERVICE";
        public const string AndroidGmsIntentActionTaskReady = "com.google.android.gms.gcm.ACTION_TASK_READY";
        public const string IntentActionPeriodicUpdate = "nl.evvazo.android.bradario.intent.action.PERIODIC_UPDATE";

        //Notification Channel Settings
        public const string ChannelHealthId = "notificatonChannelHealth";
        public const string ChannelHeatId = "notificatonChannelHeat";
        public const string ChannelSystemId = "notificatonChannelSystem";
        public const string ChannelBackgroundId = "notificatonChannelBackground";
        public const string ChannelMessageId = "notificatonChannelMessage";
        public const string ChannelGroupAlertsId = "notificatonChannelGroupAlerts";
        public const string ChannelTransitionAlertsId = "notificatonChannelTransitionAlerts";
        /// <summary>
        /// Display names for the channel ids above, matched by the word in each name; for example,
        /// ChannelNameHeat goes with ChannelHeatId.
        /// </summary>
        public const string ChannelNameHealth = "Health alerts";
        public const string ChannelNameHeat = "Heat alerts";
        public const string ChannelNameSystem = "System alerts";
        public const string ChannelNameGroupAlerts = "Group alerts";
        public const string ChannelNameTransitionAlerts = "Transition alerts";
        public const string ChannelNameMessages = "Messages";
        public const string ChannelNameBackground = "Background";

        // Default Notification Settings from backend/portal
        public const string DefaultHeatLevel = "potential";
        /// <summary>
        /// HealthLevel and GroupAlertLevel in NotificationSettingsDto both start from this same
        /// "suspicious" level.
        /// </summary>
        public const string DefaultHealthLevel = "suspicious";
        public const string DefaultGroupAlertsLevel = "suspicious";
        public const string DefaultCowSound = "cow-moo1.caf";
        /// <summary>
        /// Equals the JSON property name of NotificationSettingsDto.AppVersion.
        /// </summary>
        public const string AppVersion = "appVersion";

        // styling related
        public const string ColorBradarioRed = "#b91919";
        public const string ColorBradarioGreen = "#239945";
        /// <summary>
        /// Same colour as ColorBradarioGreen, packed as 0xRRGGBB with no alpha byte. Add an alpha
        /// byte if a consumer expects ARGB.
        /// </summary>
        public const int ColorBradarioGreenHex = 0x239945;
        public const string ColorBradarioSecundaryBlue = "#2B8BA4";

        // Notifications behavior
        public const int NotificationBehavior = 3;

        /// <summary>
        /// Local hour of day, read only by DefaultTransitionAlertsHourUtc.
        /// </summary>
        private const int _defaultTransitionAlertsHourLocal = 9;
        /// <summary>
        /// Rebuilt on every read: it takes today's date at 09:00 local time, converts it to UTC and
        /// keeps only the hour, so the result follows the machine's time zone and today's daylight
        /// saving offset. At UTC+2 it gives 7 and at UTC-5 it gives 14. At UTC+10 the instant falls
        /// on the previous UTC day, giving 23.
        /// </summary>
        public static int DefaultTransitionAlertsHourUtc =>
            new DateTime(
                DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                _defaultTransitionAlertsHourLocal, 0, 0,
                DateTimeKind.Local).ToUniversalTime().Hour;

        // UI Development related constants
        public const string DeveloperLocalEmulator = "DeveloperLocalEmulator";
        public const string OrderPropertyAnimals = "OrderPropertyAnimals";
        public const string OrderPropertyGroupAlerts = "OrderPropertyGroupAlerts";
        public const string OrderPropertyRemovedAlerts = "OrderPropertyRemovedAlerts";

        public const int DashboardExpirationMinute = 15;
    }
}
