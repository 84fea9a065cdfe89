/*
 * Turns Firebase push messages into at most one Android notification per message and forwards new
 * push tokens to the application. OnMessageReceived handles only messages whose "type" entry is
 * compositeAlertV3. HandleCompositeAlertV3 parses one small JSON object per alert category, keeps
 * the categories that have a positive count and an expiry not yet passed, and joins their text
 * into a body and their tags into a hyphen-terminated category string. SendNotification turns that
 * string into action buttons, a tap target, a channel and a notification id. Independently of
 * that, the app's alert list is refreshed and the delivered notification ids are acknowledged to
 * the API in background tasks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Util;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.LocalBroadcastManager.Content;
using BradaRio.Handlers;
using BradaRio.Models;
using BradaRio.Droid;
using BradaRio.Services;
using Firebase.Messaging;
using BradaRio.Core.Models;
using Newtonsoft.Json;
using Splat;
using Resources = BradaRio.Droid.Resource;
using Debug = System.Diagnostics.Debug;

namespace BradaRio
{
    /// <summary>
    /// Service to handle Firebase messages returned by notifications in android
    /// </summary>
    [Service (Exported = false)]
    [IntentFilter (new[] {"com.google.firebase.MESSAGING_EVENT"})]
    public class NotificationReceiverAndroidService : FirebaseMessagingService, IEnableLogger
    {
        /// <summary> Logger </summary>
        private static IFullLogger Log = Splat.Locator.Current.GetService<ILogManager>()
            .GetLogger (typeof (NotificationReceiverAndroidService));
        // constants for the type of data that may come in the message.Data
        private const string _typeCompositeAlertV3 = "compositeAlertV3";
        // Its value picks the handler in OnMessageReceived; the keys that follow each name one
        // category's JSON payload in message.Data.
        private const string _typeKey = "type";
        private const string _systemAlertsKey = "systemAlerts";
        private const string _healthAlertsKey = "healthAlerts";
        private const string _temperatureAlertsKey = "temperatureAlerts";
        private const string _heatAlertsKey = "heatAlerts";
        private const string _groupAlertsKey = "groupAlerts";
        private const string _transitionAlertsKey = "transitionAlerts"; // constants for the scheduled notification and install ids, for the await acknowledgement
        private const string _scheduledNotificationIdsKey = "scheduledNotificationIds";
        private const string _installationIdKey = "installationId"; // constants for the pending intent ids for the different types of notifications
        // These serve as PendingIntent request codes and as the id passed to Notify. Distinct
        // codes keep the per-category intents, which differ only in their extras, from overwriting
        // one another under UpdateCurrent.
        private const int HealthIntentId = 10001;
        private const int HeatIntentId = 10002;
        private const int DeviceIntentId = 10003;
        private const int GroupAlertIntentId = 10004;
        private const int TransitionAlertIntentId = 10005;
        // flags for pending intents
        private const PendingIntentFlags piFlags = PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable;

        /// <summary>
        /// Notifies the bradario api when the notifications token changes
        /// </summary>
        /// <param name="token">Token.</param>
        public override void OnNewToken (string token)
        {
            base.OnNewToken (token);
			Log.Debug ("New token received");
            // The token update runs on the thread pool and is not awaited, so this override
            // returns before the API call finishes.
            Task.Run (async () => await (Application as BradaRioApplication)?.UpdateFirebaseToken (token));
		}

        /// <summary>
        /// Receives the message, check the type of message and send the corresponding notification 
        /// </summary>
        /// <param name="message">Message.</param>
        public override void OnMessageReceived (RemoteMessage message)
        {
            Log.Debug ("From: " + message.From);
            // A missing key leaves type null, which matches no case. Any type other than
            // compositeAlertV3 is ignored without a notification, refresh or acknowledgement.
            message.Data.TryGetValue(_typeKey, out string type);
            switch (type)
            {
                case _typeCompositeAlertV3:
                    HandleCompositeAlertV3(message);
                    break;
            }
        }

        // Returns null when the key is absent or its value is blank; otherwise the value must be a
        // JSON object with Count and ExpiresAfter. Malformed JSON makes JsonConvert throw, and
        // that exception leaves OnMessageReceived.
        private static NotificationTypeData ExtractNotificationTypeData (IDictionary<string, string> data, string key)
        {
            data.TryGetValue(key, out string rawJsonData);
            if (!string.IsNullOrWhiteSpace(rawJsonData))
            {
                var notificationTypeData = JsonConvert.DeserializeObject<NotificationTypeData>(rawJsonData);
                return notificationTypeData;
            }

            return null;
        }

        private void HandleCompositeAlertV3(RemoteMessage message)
        {
            Log.Debug ($"HandleCompositeAlertV3: From={message.From}");
            // The six categories are parsed independently, so any subset may be present; absent
            // ones stay null and are skipped by the checks below.
            NotificationTypeData notificationTypeDataSystem = ExtractNotificationTypeData(message.Data, _systemAlertsKey);
            NotificationTypeData notificationTypeDataHealth = ExtractNotificationTypeData(message.Data, _healthAlertsKey);
            NotificationTypeData notificationTypeDataHeat = ExtractNotificationTypeData(message.Data, _heatAlertsKey);
            NotificationTypeData notificationTypeDataTemperature = ExtractNotificationTypeData(message.Data,_temperatureAlertsKey);
            NotificationTypeData notificationTypeDataGroupAlert = ExtractNotificationTypeData(message.Data, _groupAlertsKey);
            NotificationTypeData notificationTypeDataTransitionAlert =ExtractNotificationTypeData(message.Data, _transitionAlertsKey);

            // build the common data for the notification
            int count = 0;
            // The categories below append to these accumulators in a fixed order. Example: heat
            // Count 1 plus system Count 3 gives count 4, a two-line body and notificationCategory
            // "heat-system-".
            var bodyText = string.Empty;
            string notificationCategory = string.Empty;
            var refreshAnimals = false;
            DateTime utcNow = DateTime.UtcNow;
            var temperatureOrHealthAlertsFired = false; // used to determine if the 'health' category is added to the notification

            // With a null object, the lifted comparison null > 0 is false, so the block is
            // skipped. A null ExpiresAfter also fails the >= test, so a category without an expiry
            // is never shown. Expiry is compared with the current UTC time.
            if (notificationTypeDataHeat?.Count > 0 && notificationTypeDataHeat.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataHeat.Count;

                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }

                // The plural text is built first and replaced by the singular text when Count is
                // exactly 1; both formats receive the count as their argument.
                string heatAlertMessageText = string.Format(Translations.Notifications.HEAT_ALERT_MULTIPLE, notificationTypeDataHeat.Count);
                // singular heat alert
                if (notificationTypeDataHeat.Count == 1)
                {
                    heatAlertMessageText = string.Format(Translations.Notifications.HEAT_ALERT_SINGLE, notificationTypeDataHeat.Count);
                }

                bodyText += heatAlertMessageText;
                notificationCategory += "heat-";
                // Only heat, health and temperature alerts set this flag; it later becomes
                // UpdateAnimalsWhenMissing on the alerts refresh command.
                refreshAnimals = true;
            }

            // Health adds no category tag here. It only sets temperatureOrHealthAlertsFired, so
            // that health and temperature together produce a single "health-" tag.
            if (notificationTypeDataHealth?.Count > 0 && notificationTypeDataHealth.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataHealth.Count;

                // The newline is added only when an earlier category already wrote text, so the
                // body never starts with a blank line.
                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }

                string healthAlertMessageText = string.Format(Translations.Notifications.HEALTH_ALERT_MULTIPLE, notificationTypeDataHealth.Count);
                // singular health alert
                if (notificationTypeDataHealth.Count == 1)
                {
                    healthAlertMessageText = string.Format(Translations.Notifications.HEALTH_ALERT_SINGLE, notificationTypeDataHealth.Count);
                }

                bodyText += healthAlertMessageText;
                refreshAnimals = true;
                temperatureOrHealthAlertsFired = true;
            }

            // Temperature alerts use their own texts, but they share the health tag and so open
            // the same screen as health alerts.
            if (notificationTypeDataTemperature?.Count > 0 && notificationTypeDataTemperature.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataTemperature.Count;

                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }

                string healthAlertMessageText = string.Format(Translations.Notifications.HEALTH_ALERT_TEMPERATURE_MULTIPLE, notificationTypeDataTemperature.Count);
                // singular temperature alert
                if (notificationTypeDataTemperature.Count == 1)
                {
                    healthAlertMessageText = string.Format(Translations.Notifications.HEALTH_ALERT_TEMPERATURE_SINGLE, notificationTypeDataTemperature.Count);
                }

                bodyText += healthAlertMessageText;
                refreshAnimals = true;
                temperatureOrHealthAlertsFired = true;
            }

            // This check runs after the heat block, so the tag order is always heat-, health-,
            // system-, groupalert-, transitionalert-. SendNotification relies on that order of
            // checks to pick the channel and id.
            if (temperatureOrHealthAlertsFired)
            {
                notificationCategory += "health-";
            }

            // System alerts are tagged "system-" and later mapped to the "Device" screen and
            // DeviceIntentId; they do not request an animal refresh.
            if (notificationTypeDataSystem?.Count > 0 && notificationTypeDataSystem.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataSystem.Count;

                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }

                string systemAlertMessageText = string.Format(Translations.Notifications.SYSTEM_ALERT_MULTIPLE, notificationTypeDataSystem.Count);
                // singular device alert
                if (notificationTypeDataSystem.Count == 1)
                {
                    systemAlertMessageText = string.Format(Translations.Notifications.SYSTEM_ALERT_SINGLE, notificationTypeDataSystem.Count);
                }

                bodyText += systemAlertMessageText;
                notificationCategory += "system-";
            }

            // Group alerts follow the same count, expiry and singular/plural pattern under the
            // "groupalert-" tag.
            if (notificationTypeDataGroupAlert?.Count > 0 && notificationTypeDataGroupAlert.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataGroupAlert.Count;

                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }

                string groupAlertMessageText = string.Format(Translations.Notifications.GROUP_ALERT_MULTIPLE, notificationTypeDataGroupAlert.Count);

                if (notificationTypeDataGroupAlert.Count == 1)
                {
                    groupAlertMessageText = string.Format(Translations.Notifications.GROUP_ALERT_SINGLE, notificationTypeDataGroupAlert.Count);
                }

                bodyText += groupAlertMessageText;
                notificationCategory += "groupalert-";
            }

            // Transition alerts are the last category checked, so they lead the notification only
            // when no other category passed.
            if (notificationTypeDataTransitionAlert?.Count > 0 && notificationTypeDataTransitionAlert.ExpiresAfter >= utcNow)
            {
                count += notificationTypeDataTransitionAlert.Count;

                if (bodyText.Length > 0)
                {
                    bodyText += "\n";
                }
                
                string transitionAlertMessageText = string.Format(Translations.Notifications.TRANSITION_ALERT_MULTIPLE, notificationTypeDataTransitionAlert.Count);

                if (notificationTypeDataTransitionAlert.Count == 1)
                {
                    transitionAlertMessageText = string.Format(Translations.Notifications.TRANSITION_ALERT_SINGLE, notificationTypeDataTransitionAlert.Count);
                }

                bodyText += transitionAlertMessageText;
                notificationCategory += "transitionalert-";
            }

            // No notification is posted when every category was absent, empty or expired. The
            // alerts refresh and acknowledgement that follow still run in that case.
            if (!string.IsNullOrWhiteSpace(notificationCategory))
            {
                SendNotification(bodyText, notificationCategory, count);
            }

            // update list of alerts in the app
            Task.Run (() => Locator.Current.GetService<IHandlerFor<UpdateAlertsCommand>> ()
                .Handle (new UpdateAlertsCommand () { UpdateAnimalsWhenMissing = refreshAnimals }));

            // acknowledge notification
            SendAcknowledgement(message);
        }

        /// <summary>
        /// Sends an acknowledgement of the reception of the notification to the api
        /// </summary>
        /// <param name="message">Message.</param>
        private void SendAcknowledgement (RemoteMessage message)
        {
			// The acknowledgement covers the ids carried in the message whether or not a
			// notification was shown.
			Log.Debug ("SendAcknowledgement: " + message.From);
            // find the scheduled notification id
            // find the installation id for this device
            string ids_json = null;
            string ids_string;
			message.Data.TryGetValue(_scheduledNotificationIdsKey, out ids_string);
            if (!string.IsNullOrWhiteSpace(ids_string))
            {
                // The comma-separated ids are wrapped into a JSON array, e.g. "12,15" becomes
                // "[12,15]" and then long[] {12, 15}. Deserialization runs inside the try below,
                // so ids that are not numbers are only logged.
                ids_json = "[" + ids_string + "]";
            }

            message.Data.TryGetValue(_installationIdKey, out string installationId);
            Log.Debug("SendAcknowledgement: installationId=" + installationId + ", ids_string=" + ids_string);

            // Both the ids and the installation id must be present; otherwise no API call is made.
            if (ids_json != null && installationId != null)
            { 
                // This runs as a background task that no one awaits. Every exception, including
                // failure to get the API instance, is caught and logged at debug level, and there
                // is no retry.
                Task.Run (async () => {
                    try {
                        Log.Debug ("SendAcknowledgement: going to do the API call");
                        // The API client comes from the factory each time. ConfigureAwait(false)
                        // is used because nothing after the awaits needs the original context.
                        var api = await Locator.Current.GetService<IBradaRioApiServiceFactory> ().GetInstance ()
                            .ConfigureAwait (false);
                        var ids = JsonConvert.DeserializeObject<long []>(ids_json);
                        HttpResponseMessage result = await api.AcknowledgeNotifications(installationId, new NotificationsList
                        {
                            Notifications = ids
                        }).ConfigureAwait(false);
                        // check result and log
                        if (result.IsSuccessStatusCode) {
                            // The outcome is only logged. A non-success status is not retried or
                            // surfaced.
                            LogHost.Log (this).Debug ("SendAcknowledgement: Notifications sucessfully acknowledged: " + installationId);
                        } else {
                            LogHost.Log (this).Debug ("SendAcknowledgement: Notifications acknowledgedment failed: " + installationId);
                        }
                    } catch (Exception e) {
                        LogHost.Log (this).Debug (e, "SendAcknowledgement: Exception during Notifications acknowledgedment: " +
                            installationId);
                    }
                });
            }
        }

        /// <summary>
        /// Sends the notification to the android system
        /// </summary>
        /// <param name="body">Body text.</param>
        /// <param name="category">Category.</param>
        /// <param name="alertCount">Alert count.</param>
        private void SendNotification (string body, string category, int alertCount)
        {
            // The caller passes the joined body, the hyphen-terminated tag string and the summed
            // count of all shown categories.
            Log.Debug (
                $"SendNotification: body={body}, category={category}, alertCount={alertCount}");
            var appImportanceService = Locator.Current.GetService<IAppImportanceService>();
			NotificationManager notificationManager = NotificationManager.FromContext (this);

			// While the app is in the foreground the method returns before building anything. The
			// caller still refreshes the alert list and sends the acknowledgement.
			if (appImportanceService.IsAppInForeground) {
				Log.Debug ("SendNotification: Don't generate notifications when the app has focus");
				return;
			}

            // BigTextStyle lets the multi-line body expand in the shade; SetContentText supplies
            // the collapsed one-line form.
            NotificationCompat.BigTextStyle style = new NotificationCompat.BigTextStyle ();
            style.BigText (body);

            NotificationsSettingsService settingsService =
                Locator.Current.GetService<NotificationsSettingsService> ();

            // Of these settings, only Sound is read below.
            NotificationSettingsDto settings = settingsService.CurrentSettings;

            // SetNumber carries the total alert count across all categories, not the number of
            // categories.
            NotificationCompat.Builder notificationBuilder =
                new NotificationCompat.Builder (this)
                    .SetSmallIcon (Resource.Drawable.ic_bradario_notification_v5)
                    .SetContentTitle (Translations.Notifications.NOTIFICATION_TITLE)
                    .SetContentText (body)
                    .SetStyle (style)
                    .SetNumber (alertCount)
                    .SetAutoCancel (true);

            // The flag is threaded through the builders in category order. Each matching builder
            // adds an action button, but only the first one sets the tap target. Example: for
            // "heat-system-" there are two buttons, and tapping the body opens the heat screen.
            bool intentWasSet = false;
            intentWasSet = BuildNotificationHeat(category, notificationBuilder, intentWasSet);
            intentWasSet = BuildNotificationHealth(category, notificationBuilder, intentWasSet);
            intentWasSet = BuildNotificationSystem(category, notificationBuilder, intentWasSet);
            intentWasSet = BuildNotificationGroupAlert(category, notificationBuilder, intentWasSet);
            intentWasSet = BuildNotificationTransitionAlert(category, notificationBuilder, intentWasSet);

            // A null or blank Sound leaves the builder's sound unset. "default" uses the system
            // notification ringtone, and any other non-blank value plays the bundled raw resource
            // Short.
            if (!string.IsNullOrWhiteSpace(settings.Sound))
            {
                notificationBuilder.SetSound (settings.Sound == "default"
                    ? RingtoneManager.GetDefaultUri (RingtoneType.Notification)
                    : Android.Net.Uri.Parse ("android.resource://" + PackageName + "/" + Resource.Raw.Short));
            }

            // set the channel pur group of notification
            string channelId = category.Contains ("heat")
                ? "notificatonChannelHeat"
                : (category.Contains ("health")
                    ? "notificatonChannelHealth"
                    : (category.Contains ("system") ? "notificatonChannelSystem" : category.Contains("groupalert")
                        ? "notificatonChannelGroupAlerts"
                        : category.Contains("transitionalert") ? "notificatonChannelTransitionAlerts" : null));

            // The channel comes from the first tag found in the order heat, health, system,
            // groupalert, transitionalert. The caller only sends non-empty tag strings, so one of
            // them always matches.
            notificationBuilder.SetChannelId(channelId);

            int intentId = category.Contains ("heat")
                ? HeatIntentId
                : (category.Contains ("health")
                    ? HealthIntentId
                    : (category.Contains ("system") ? DeviceIntentId : 
                        category.Contains("groupalert") ? GroupAlertIntentId : 
                            category.Contains("transitionalert") ? TransitionAlertIntentId : HeatIntentId));
            
            // The id follows the same priority, e.g. "health-system-" gives HealthIntentId. A
            // later message led by the same category therefore replaces the earlier notification
            // instead of adding a second one.
            notificationManager.Notify (intentId, notificationBuilder.Build ());
        }

        // Builds an intent to MainActivity whose extra "notificationActionKey" names the screen to
        // open. It adds an action button and, if no earlier builder set one, the tap target, then
        // returns the updated flag. The other four builders follow the same steps with their own
        // extra, icon, label and request code.
        private bool BuildNotificationHeat(string category, NotificationCompat.Builder notificationBuilder, bool intentWasSet)
        {
            if (category.Contains("heat"))
            {
                var resultIntent = new Intent(this, typeof(MainActivity));
                // ClearTop brings an existing MainActivity to the front by removing any activities
                // above it, instead of stacking a new copy.
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                bundle.PutString("notificationActionKey", "Heat");
                resultIntent.PutExtras(bundle);

                notificationBuilder.AddAction(Resource.Drawable.GotoList,
                    Translations.Notifications.Goto_heat_alerts,
                    PendingIntent.GetActivity(this, HeatIntentId, resultIntent, piFlags));

                // The content intent reuses the same intent and request code as the action, so
                // both resolve to one PendingIntent.
                if (!intentWasSet)
                {
                    notificationBuilder.SetContentIntent(PendingIntent.GetActivity(this, HeatIntentId,
                        resultIntent, piFlags));
                    intentWasSet = true;
                }
            }

            return intentWasSet;
        }

        private bool BuildNotificationHealth(string category, NotificationCompat.Builder notificationBuilder, bool intentWasSet)
        {
            if (category.Contains("health"))
            {
                var resultIntent = new Intent(this, typeof(MainActivity));
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                // Health and temperature alerts both arrive here, because they share the "health-"
                // tag.
                bundle.PutString("notificationActionKey", "Health");
                resultIntent.PutExtras(bundle);
                notificationBuilder.AddAction(Resource.Drawable.health_alert_24x24,
                    Translations.Notifications.Goto_health_alerts,
                    PendingIntent.GetActivity(this, HealthIntentId, resultIntent, piFlags));

                if (!intentWasSet)
                {
                    notificationBuilder.SetContentIntent(PendingIntent.GetActivity(this, HealthIntentId,
                        resultIntent, piFlags));
                    intentWasSet = true;
                }
            }

            return intentWasSet;
        }

        private bool BuildNotificationSystem(string category, NotificationCompat.Builder notificationBuilder, bool intentWasSet)
        {
            if (category.Contains("system"))
            {
                var resultIntent = new Intent(this, typeof(MainActivity));
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                // The system category opens the screen identified by "Device"; the extra value
                // differs from the tag name.
                bundle.PutString("notificationActionKey", "Device");
                resultIntent.PutExtras(bundle);

                notificationBuilder.AddAction(Resource.Drawable.system_alert_24x24,
                    Translations.Notifications.Goto_system_alerts,
                    PendingIntent.GetActivity(this, DeviceIntentId, resultIntent, piFlags));

                if (!intentWasSet)
                {
                    notificationBuilder.SetContentIntent(PendingIntent.GetActivity(this, DeviceIntentId,
                        resultIntent, piFlags));
                    intentWasSet = true;
                }
            }

            return intentWasSet;
        }

        private bool BuildNotificationGroupAlert(string category, NotificationCompat.Builder notificationBuilder, bool intentWasSet)
        {
            if (category.Contains("groupalert"))
            {
                var resultIntent = new Intent(this, typeof(MainActivity));
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                // Group alerts pass "GroupAlert" as the screen key and use GroupAlertIntentId as
                // their request code.
                bundle.PutString("notificationActionKey", "GroupAlert");
                resultIntent.PutExtras(bundle);

                notificationBuilder.AddAction(Resource.Drawable.nav_group_management,
                    Translations.Notifications.Goto_group_alerts,
                    PendingIntent.GetActivity(this, GroupAlertIntentId, resultIntent, piFlags));

                if (!intentWasSet)
                {
                    notificationBuilder.SetContentIntent(PendingIntent.GetActivity(this, GroupAlertIntentId,
                        resultIntent, piFlags));
                    intentWasSet = true;
                }
            }

            return intentWasSet;
        }

        private bool BuildNotificationTransitionAlert(string category, NotificationCompat.Builder notificationBuilder, bool intentWasSet)
        {
            if (category.Contains("transitionalert"))
            {
                var resultIntent = new Intent(this, typeof(MainActivity));
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                // Transition alerts set the tap target only when no earlier builder matched,
                // because this builder runs last.
                bundle.PutString("notificationActionKey", "TransitionAlert");
                resultIntent.PutExtras(bundle);

                notificationBuilder.AddAction(Resource.Drawable.nav_calf_management,
                    Translations.Notifications.Goto_transition_alerts,
                    PendingIntent.GetActivity(this, TransitionAlertIntentId, resultIntent, piFlags));

                if (!intentWasSet)
                {
                    notificationBuilder.SetContentIntent(PendingIntent.GetActivity(this, TransitionAlertIntentId,
                        resultIntent, piFlags));
                    intentWasSet = true;
                }
            }

            return intentWasSet;
        }

        // Holds one category's payload from message.Data. Count is a plain int, so a missing count
        // deserializes as 0 and the category is skipped. ExpiresAfter is nullable, and a null
        // value also causes the category to be skipped.
        private class NotificationTypeData
        {
            public int Count { get; set; }
            public DateTime? ExpiresAfter { get; set; }
        }
    }
}
