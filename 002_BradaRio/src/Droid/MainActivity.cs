/*
 * Hosts the Xamarin.Forms app in a single Android activity. OnCreate sets up dialogs, Forms,
 * OxyPlot and Essentials, registers the window and a native navigation object with the Splat
 * locator, then builds and loads App, timing both phases for analytics. Notification taps arrive
 * either in the launch intent or through OnNewIntent and are passed to App.ForceCurrentPage.
 * Permission and activity results are forwarded to Essentials and the Microsoft identity client,
 * and App is disposed in OnDestroy.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using BradaRio.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Identity.Client;
using Plugin.CurrentActivity;
using ReactiveUI;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BradaRio.Droid
{
    [Activity(Label = "BradaRio", Name = "nl.evvazo.android.bradario.MainActivity",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [MetaData("android.hardware.usb.action.USB_DEVICE_ATTACHED", Resource = "@xml/device_filter")]
    public class MainActivity : FormsAppCompatActivity, IEnableLogger
    {
        /// <summary>
        /// Times two spans in turn: from construction until just before App is created, then the
        /// creation and loading of App.
        /// </summary>
        private readonly Stopwatch _startTimer;

        public App App { get; set; }

        public MainActivity()
        {
            _startTimer = Stopwatch.StartNew();
        }

        /// <summary>
        /// Acts only when the intent carries a non-null "notificationActionKey" string extra. It
        /// dereferences App, so it must not run before OnCreate has assigned it.
        /// </summary>
        private void HandleNotificationIntent(Intent intent)
        {
            if (intent?.Extras == null)
            {
                return;
            }

            if (intent.Extras.ContainsKey("notificationActionKey"))
            {
                string val = intent.Extras.GetString("notificationActionKey");
                if (val != null)
                {
                    // Subscribing is what runs the command; the empty handlers ignore both its
                    // result and any error.
                    App.ForceCurrentPage.Execute(val).Subscribe(_ => { }, _ => { });
                }
            }
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            // These layouts must be set before base.OnCreate so the Forms activity picks them up.
            ToolbarResource = Resource.Layout.toolbar;
            TabLayoutResource = Resource.Layout.tabs;

            base.OnCreate(savedInstanceState);

            UserDialogs.Init(this);

            Forms.Init(this, savedInstanceState);
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();

            // Next call will ensure the Xamarin.Essentials is correctly initialized
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // used for getting access to the main window from the native android library. Needed for the
            // native ScanditBarcodeScanner
            Locator.CurrentMutable.RegisterConstant(Window, typeof(Window));
            // Lets shared code resolve INativeNavigation, which is bound to this activity
            // instance.
            Locator.CurrentMutable.RegisterConstant(new AndroidNativeNavigation(this), typeof(INativeNavigation));

            // For example, if setup took 120 ms, InitializationTime becomes "120" and the
            // restarted stopwatch then measures only App creation and loading.
            long initializationElapsedMilliseconds = _startTimer.ElapsedMilliseconds;
            _startTimer.Restart();
            Analytics.TrackEvent("App Opened");
            App = new App();
            LoadApplication(App);

            long elapsedMilliseconds = _startTimer.ElapsedMilliseconds;
            _startTimer.Stop();
            // The service is resolved after LoadApplication, and both timings are sent as strings.
            Locator.Current.GetService<IAnalyticsService>().Track("ANDROID MainActivityCreate",
                ("InitializationTime", $"{initializationElapsedMilliseconds}"),
                ("LoadingTime", $"{elapsedMilliseconds}"));

            RequestNotificationsPermission();

            // The launch intent is handled only after App exists, because ForceCurrentPage is
            // reached through it.
            HandleNotificationIntent(Intent);

            // required for Microsoft authentication
            AuthenticationService.UIParent = this;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleNotificationIntent(intent);
        }

        protected override void OnResume()
        {
            // Clears every notification this app has posted whenever the activity returns to the
            // foreground.
            NotificationManager notificationManager = GetSystemService(NotificationService) as NotificationManager;
            notificationManager.CancelAll();

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials needs this callback to complete its own permission requests, whatever the
            // request code.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Null-conditional because App is only assigned partway through OnCreate.
            App?.Dispose();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // required for Microsoft authentication
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }

        private void RequestNotificationsPermission()
        {
            string[] requiredPer = { Android.Manifest.Permission.PostNotifications };
            // Before Android 13 (Tiramisu), posting notifications needs no runtime permission, so
            // nothing is requested.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
            {
                return;
            }

            if (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                RequestPermissions(requiredPer, 56654);
            }
        }
    }
}
