/*
 * Registers the app's Android notification channels, each with a translated name and most with a
 * vibration pattern and a custom sound from raw resources. ConfigureNotificationChannels builds
 * the shared sound URIs and audio attributes and passes them to a private helper, which creates
 * only the channels whose id is not yet registered. Below API 26 nothing happens, because
 * notification channels do not exist there.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using BradaRio.Translations;

namespace BradaRio
{
    public static class ApplicationContextEntensions
    {
        /// <summary>
        /// Can run on every start, because existing channels are left alone; changed names, sounds
        /// or vibration set here therefore only reach channels that have not been created yet.
        /// </summary>
        public static void ConfigureNotificationChannels(this Context context)
        {
            // Start, on, off, on, off,
            var vibrationPattern = new long[] { 0, 500, 400, 1500 };

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) // AN_OREO: Android code is not supported under api version 26
            {
                var heatCowSoundUri = Uri.Parse("android.resource://" + context.PackageName + "/" + BradaRio.Resource.Raw.heat_cow);
                var healthCowSoundUri = Uri.Parse("android.resource://" + context.PackageName + "/" + BradaRio.Resource.Raw.cow_alarm);

                // Sonification content with notification usage, attached to every channel below
                // that sets a sound.
                var audioAttributes = new AudioAttributes.Builder()
                    .SetContentType(AudioContentType.Sonification)
                    .SetUsage(AudioUsageKind.Notification)
                    .Build();

                var nm = NotificationManager.FromContext(context);
                CreateNotificationChannelesIfNotExist(nm, heatCowSoundUri, healthCowSoundUri, audioAttributes, vibrationPattern);
            }
        }

        /// <summary>
        /// Seven channels are checked by id. The id is the key notifications use to post to a
        /// channel, so changing an id here adds a new channel and leaves the old one in place.
        /// </summary>
        private static void CreateNotificationChannelesIfNotExist(NotificationManager nm, Android.Net.Uri heatCowSound, Android.Net.Uri healthCowSound, AudioAttributes audioAttributes, long[] vibrationPattern)
        {
            //  Notification channels for ANdroid >= 26

            if (nm.GetNotificationChannel("notificatonChannelHeat") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelHeat", Translations.Translations.HeatAlerts.IfEmptyFallBackTo("Heat alerts"), NotificationImportance.Default);
                notificationChannel.SetVibrationPattern(vibrationPattern);
                // Heat uses the heat_cow sound, while Health, Group and Transition alerts share
                // cow_alarm.
                notificationChannel.SetSound(heatCowSound, audioAttributes);
                nm.CreateNotificationChannel(notificationChannel);
            }

            if (nm.GetNotificationChannel("notificatonChannelHealth") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelHealth", Translations.Translations.HealthAlerts.IfEmptyFallBackTo("Health alerts"), NotificationImportance.Default);
                notificationChannel.SetVibrationPattern(vibrationPattern);
                notificationChannel.SetSound(healthCowSound, audioAttributes);
                nm.CreateNotificationChannel(notificationChannel);
            }

            if (nm.GetNotificationChannel("notificatonChannelSystem") == null)
            {
                // The System channel vibrates but sets no sound, so it keeps the platform's
                // default notification sound.
                var notificationChannel = new NotificationChannel("notificatonChannelSystem", Translations.Translations.SystemAlerts.IfEmptyFallBackTo("System alerts"), NotificationImportance.Default);
                notificationChannel.SetVibrationPattern(vibrationPattern);
                nm.CreateNotificationChannel(notificationChannel);
            }

            if (nm.GetNotificationChannel("notificatonChannelGroupAlerts") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelGroupAlerts", Translations.Translations.GroupAlerts.IfEmptyFallBackTo("Group alerts"), NotificationImportance.Default);
                notificationChannel.SetVibrationPattern(vibrationPattern);
                notificationChannel.SetSound(healthCowSound, audioAttributes);
                nm.CreateNotificationChannel(notificationChannel);
            }

            if (nm.GetNotificationChannel("notificatonChannelTransitionAlerts") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelTransitionAlerts", Translations.Translations.TransitionAlerts.IfEmptyFallBackTo("Transition alerts"), NotificationImportance.Default);
                notificationChannel.SetVibrationPattern(vibrationPattern);
                notificationChannel.SetSound(healthCowSound, audioAttributes);
                nm.CreateNotificationChannel(notificationChannel);
            }

            // Background and Messages set neither sound nor vibration, so both keep the channel
            // defaults at default importance.
            if (nm.GetNotificationChannel("notificatonChannelBackground") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelBackground", Translations.Translations.Background.IfEmptyFallBackTo("Background"), NotificationImportance.Default);
                nm.CreateNotificationChannel(notificationChannel);
            }

            if (nm.GetNotificationChannel("notificatonChannelMessage") == null)
            {
                var notificationChannel = new NotificationChannel("notificatonChannelMessage", Translations.Translations.Messages.IfEmptyFallBackTo("Messages"), NotificationImportance.Default);
                nm.CreateNotificationChannel(notificationChannel);
            }
        }
    }
}
