/*
 * Android application class that fills the Splat service locator and prepares app-wide services at
 * startup. The constructor registers the logger and three other platform services. OnCreate then
 * initialises SQLite, registers the context and the beep service, and initialises BaseSystem and
 * the current-activity plugin. It also hooks global exception reporting and configures
 * notification channels, timing each step with a stopwatch and reporting the total load time. It
 * ends by refreshing the Firebase messaging token in the background. Both token-update paths share
 * one semaphore and store the token through the same internal method.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using AndroidX.SwipeRefreshLayout.Widget;
using BradaRio.Binders;
using BradaRio.Core.Interfaces;
using BradaRio.CustomRenderers;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using Firebase.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using ReactiveUI;
using Splat;
using SQLitePCL;
using Xamarin.Forms.Platform.Android;

namespace BradaRio.Droid
{
    /// <summary>
    /// Turns off Android's app data backup, including full backup content.
    /// </summary>
    [Application(
        AllowBackup=false,
        FullBackupContent=false
    )]
    class BradaRioApplication : Application, IEnableLogger
    {
        /// <summary>
        /// Has a single slot, so only one token update runs at a time. Both UpdateFirebaseToken
        /// overloads wait on it and release it in finally.
        /// </summary>
        private readonly SemaphoreSlim firebaseTokenSemaphore = new SemaphoreSlim(1, 1);

        protected BradaRioApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Registering in the constructor makes the logger available before OnCreate, including
            // for the Log call below.
            Locator.CurrentMutable.RegisterConstant(new LogCatLogger(), typeof(ILogger));
            Locator.CurrentMutable.RegisterConstant(new AndroidAppImportanceService(), typeof(IAppImportanceService));
            Locator.CurrentMutable.RegisterConstant(new MenuItemCommandBinder(), typeof(ICreatesCommandBinding));
            Locator.CurrentMutable.RegisterConstant(new Utilities.NativeNotifications(), typeof(INativeNotifications));
            this.Log().Info("BradarioApplication was constructed");
        }

        public override void OnCreate()
        {
            base.OnCreate();
            var stopwatch = AdvancedStopwatch.StartNew();

            Batteries_V2.Init();
            // Locks in the provider chosen by Batteries_V2.Init, so later provider changes do not
            // replace it.
            SQLitePCL.raw.FreezeProvider(true);
            stopwatch.Mark("SQLitePCL initialized");

            // The application context, not an activity, is registered, so it stays valid for the
            // whole process lifetime.
            Locator.CurrentMutable
                .RegisterConstant(ApplicationContext, typeof(Context));

            Locator.CurrentMutable
                .RegisterConstant(
                    new FmcBeepService(ApplicationContext),
                    typeof(IFmcBeepService));

            BaseSystem
                .Instance.Init();

            stopwatch.Mark("BaseSystem initialized");

            CrossCurrentActivity
                        .Current
                        .Init(this);

            // Thrown objects that are not Exception instances cannot go to crash reporting. They
            // are sent as an analytics event naming the sender's type and the object's type
            // instead.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                if (args.ExceptionObject is Exception)
                {
                    Crashes.TrackError(args.ExceptionObject as Exception);
                }
                else
                {
                    Analytics.TrackEvent("UnhandledNotException", new System.Collections.Generic.Dictionary<string, string> { { "Sender", sender.GetType().Name }, { "Type", args.ExceptionObject.GetType().Name } });
                }
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                // The unobserved exception is wrapped as the inner exception of a new one, so its
                // name shows in crash reports.
                Crashes.TrackError(new Exception("UnobservedTaskException", args.Exception));
            };

            stopwatch.Mark("Other stuff");

            this.ConfigureNotificationChannels();

            stopwatch.Mark("BackgroundService initialized");
            stopwatch.Stop();
            this.Log().Info("BradarioApplication was created");
            this.Log().LogStopwatchMarks(stopwatch);

            // track the time it took to load the app.
            // Track it here to have it grouped with the loading times of other platforms.
            Locator.Current.GetService<IAnalyticsService>()
                .Track("ANDROID BradaRioApplicationCreate", ("LoadingTime", $"{stopwatch.ElapsedMilliseconds}"));

            // Running on the thread pool keeps OnCreate from waiting on the token request. Errors
            // from the token request itself are caught inside UpdateFirebaseToken.
            Task.Run(async () =>
            {
                await this.UpdateFirebaseToken().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Reads the package's version code, fetches the current token and saves it. Only after the
        /// save succeeds does it store the version code under "PackageVersionCodeForFirebaseToken".
        /// Failures in the fetch or either save are tracked and logged, not rethrown. A failure
        /// reading the package info propagates, though the semaphore is still released.
        /// </summary>
        internal async Task UpdateFirebaseToken()
        {
            await firebaseTokenSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var packageInfo = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.Activities);
                var versionCode = packageInfo.VersionCode;
                var keyValue = Locator.Current.GetService<IKeyValueStoreService>();
                try
                {
                    // GetToken returns a Play services task. It is awaited through the Gms
                    // extensions, and its result is turned into a string below.
                    var token = await FirebaseMessaging.Instance
                        .GetToken();

                    await UpdateFirebaseTokenInternal(token.ToString()).ConfigureAwait(false);

                    await keyValue.InsertAsync("PackageVersionCodeForFirebaseToken", versionCode).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Locator.Current
                        .GetService<IAnalyticsService>()
                        .Track(
                            "NotificationDeviceTokenError",
                            ("Exception", ex.GetType().Name),
                            ("Message", ex.Message));

                    this.Log().Info(ex, "Error while requesting new token");
                }
            }
            finally
            {
                firebaseTokenSemaphore.Release();
            }
        }

        /// <summary>
        /// Die eingehenden neu generierten Tokens von FirebaseService in Empfang nehmen und in den Settings speichern.
        /// </summary>
        internal async Task UpdateFirebaseToken(string token)
        {
            await firebaseTokenSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await UpdateFirebaseTokenInternal(token).ConfigureAwait(false);
            }
            finally
            {
                firebaseTokenSemaphore.Release();
            }
        }

        private async Task UpdateFirebaseTokenInternal(string token)
        {
            // Null, empty or whitespace-only tokens are dropped, and the stored settings stay as
            // they were.
            if (string.IsNullOrWhiteSpace(token))
            {
                this.Log().Info("Current token is empty, ignoring");
                return;
            }

            this.Log().Debug("Refreshed token");
            var settingsService = Locator.Current.GetService<NotificationsSettingsService>();
            // Saves the token under the platform key "android".
            await settingsService.SetPlatformSettings("android", token).ConfigureAwait(false);
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            this.Log().Info("BradarioApplication received LowMemory");
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            this.Log().Info("BradarioApplication about to terminate");
        }

        /// <summary>
        /// Splat logger that writes to logcat and forwards error-level messages to analytics. The
        /// Level property is stored but not read by any Write method shown here.
        /// </summary>
        public class LogCatLogger : Splat.ILogger
        {
            public void Write(string message, LogLevel logLevel)
            {
                // Every level is written at logcat Info priority under the tag "BradaRio". Each
                // line is prefixed with a round-trip timestamp, the managed thread id and the
                // level.
                Android.Util.Log.Info("BradaRio", $"{DateTime.Now:O} : [{System.Threading.Thread.CurrentThread.ManagedThreadId}][{logLevel}] {message}");
                // For Error and higher, the first 64 characters go to analytics. A 100-character
                // message sends characters 0 to 63, and a 10-character message is sent whole.
                if (logLevel >= LogLevel.Error)
                    Analytics.TrackEvent("ErrorLog", new System.Collections.Generic.Dictionary<string, string> { { "Message", message.Substring(0, Math.Min(message.Length, 64)) } });
            }

            public void Write([System.ComponentModel.Localizable(false)] string message, [System.ComponentModel.Localizable(false)] Type type, LogLevel logLevel)
            {
                // The type argument is ignored, and output matches the two-argument overload.
                Write(message, logLevel);
            }

            public void Write(Exception exception, string message, LogLevel logLevel)
            {
                // The exception's full ToString, including its stack trace, is appended after a
                // colon.
                Write($"{message}: {exception}", logLevel);
            }

            public void Write(Exception exception, string message, Type type, LogLevel logLevel)
            {
                Write($"{message}: {exception}", logLevel);
            }

            public LogLevel Level { get; set; }
        }
    }
}
