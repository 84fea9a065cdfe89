/*
 * Opens the system notification settings screens and reports whether notifications are enabled for
 * the app and for a given channel. Each method resolves the Android Context from the Splat
 * locator. The checks return null when no answer can be obtained, false when notifications are off
 * and true otherwise.
 */
using Android.OS;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Splat;

namespace BradaRio.Utilities
{
	public class NativeNotifications : INativeNotifications
	{
		public bool UsingAndroidNotificationChannels()
		{
			// Notification channels exist from API level 26 (Oreo).
			return Build.VERSION.SdkInt >= BuildVersionCodes.O;
		}

		public void ShowAndroidNotificationSettings()
		{
			var context = Splat.Locator.Current.GetService<Context>();

			var intent = new Intent();
			intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
			// Sets both the bare package and uid extras and the standard package extra, so one
			// intent serves settings screens that read either form.
			intent.PutExtra("app_package", context.PackageName);
			intent.PutExtra("app_uid", context.ApplicationInfo.Uid);

			// Ensures opening in permission tab
			intent.PutExtra("android.provider.extra.APP_PACKAGE", context.PackageName);
			// NewTask is needed because the context from the locator may not be an Activity, and
			// Android requires this flag to start an activity from any other context.
			intent.AddFlags(ActivityFlags.NewTask);

			context.StartActivity(intent);
		}

		public void ShowAndroidNotificationChannelSettings(string channelId)
		{
			var context = Splat.Locator.Current.GetService<Context>();

			var intent = new Intent("android.settings.CHANNEL_NOTIFICATION_SETTINGS");
			intent.AddFlags(ActivityFlags.NewTask);
			intent.PutExtra("android.provider.extra.APP_PACKAGE", context.PackageName);
			intent.PutExtra("android.provider.extra.CHANNEL_ID", channelId);

			context.StartActivity(intent);
        }

        public bool? AreNotificationsEnabled()
        {
			var context = Splat.Locator.Current.GetService<Context>();
            var manager = NotificationManager.FromContext(context);
            if (manager == null)
            {
				return null;
            }
            else if (manager.Importance == NotificationImportance.None)
            {
				return false;
            }

			return true;
        }

        public bool? IsNotificationChannelEnabled(string channelId)
        {
			var context = Splat.Locator.Current.GetService<Context>();
			var manager = NotificationManager.FromContext(context);
			if (manager == null)
			{
				return null;
			}
			else if (manager.Importance == NotificationImportance.None)
			{
				// notifications are disabled
				return false;
			}

			// The channel is checked only after the app-wide setting, so a disabled app reports
			// false whatever the channel's state.
			var notificationChannel = manager.GetNotificationChannel(channelId);
			if (notificationChannel == null)
            {
				// fall back; we cannot determine
				return null;
			}
            else if (notificationChannel.Importance == NotificationImportance.None)
            {
				// notification channel is disabled
				return false;
            }

			// all is well
			return true;
        }
    }
}
