// Part of the Android host stand-in: what Android's system does for the app's components. It creates
// the application, runs activities through their life cycle on a back stack, runs started and bound
// services, delivers broadcasts, grants permissions and hands out system services. The device
// (stubs/AndroidHost) starts the app here and passes the user's back key and events in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidHost.Device
{
    public static class ActivityThread
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        /// <summary>
        /// One back stack holds every activity here, and Launch reads only the ReorderToFront,
        /// SingleTop and ClearTop flags; Android keeps separate tasks and also honours flags such
        /// as NewTask and the manifest's launch modes.
        /// </summary>
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
        static readonly Dictionary<Type, IBinder> _binders = new Dictionary<Type, IBinder>();
        static readonly List<(IServiceConnection Connection, Type Service)> _connections = new List<(IServiceConnection, Type)>();
        static readonly HashSet<Type> _started = new HashSet<Type>();
        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> _receivers =
            new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly HashSet<string> _granted = new HashSet<string>();
        static Assembly _app;
        static string GrantsFile => Path.Combine(DataDirectory, "granted-permissions");
        /// <summary>
        /// One counter shared by all services in this stub, while Android numbers the start
        /// requests of each service separately.
        /// </summary>
        static int _startId;

        /// <summary>Permissions Android asks the user for at run time; the others are granted at install.</summary>
        static readonly string[] RuntimePermissions = { "android.permission.POST_NOTIFICATIONS", "android.permission.CAMERA" };

        /// <summary>The folder of the installed app: BRADARIO_APP_DIR, else the app assembly's folder.</summary>
        public static string AppDirectory =>
            Environment.GetEnvironmentVariable("BRADARIO_APP_DIR") is string dir && dir.Length > 0
                ? dir
                : Path.GetDirectoryName((_app ?? Assembly.GetEntryAssembly()).Location);

        /// <summary>The app's private data folder (its files survive a restart of the app).</summary>
        public static string DataDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "AndroidHost", Package.Name);

        /// <summary>The app's assembly (the one holding its Resource class and its components).</summary>
        public static Assembly AppAssembly => _app;

        public static Application Application { get; private set; }

        public static PackageManager Package { get; private set; } = new PackageManager("app", null, "1.0", 1);

        /// <summary>The activity on top of the back stack (the one on the screen).</summary>
        public static Activity Current
        {
            get
            {
                lock (_activities)
                {
                    return _activities.LastOrDefault();
                }
            }
        }

        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_activities)
                {
                    return _activities.ToArray();
                }
            }
        }

        /// <summary>Installs and starts the app as Android does: its Application class through the
        /// (IntPtr, JniHandleOwnership) constructor and OnCreate, then the launcher activity of its manifest.</summary>
        public static void Start(Assembly app) => UiThread.Invoke(() =>
        {
            _app = app;
            // As ReactiveUI's Android platform registration: its main thread scheduler is the UI thread, its command binder for views.
            ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(UiThread.Context);
            Splat.Locator.CurrentMutable.Register(() => new ReactiveUI.AndroidX.ViewCommandBinder(), typeof(ReactiveUI.ICreatesCommandBinding));
            string manifestFile = Path.Combine(AppDirectory, "AndroidManifest.xml");
            var manifest = XDocument.Load(manifestFile).Root;
            var application = manifest.Element("application");
            Package = new PackageManager(
                (string)manifest.Attribute("package"),
                (string)application?.Attribute(AndroidNs + "label"),
                (string)manifest.Attribute(AndroidNs + "versionName"),
                (int?)manifest.Attribute(AndroidNs + "versionCode") ?? 1);
            Type appType = ComponentType((string)application?.Attribute(AndroidNs + "name"))
                ?? app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)))
                ?? typeof(Application);
            // Android keeps what the user allowed from one start of the app to the next.
            _granted.UnionWith(File.Exists(GrantsFile) ? File.ReadAllLines(GrantsFile) : Array.Empty<string>());
            Application = (Application)Activator.CreateInstance(appType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Application.OnCreate();
            var launcher = application?.Elements("activity").FirstOrDefault(a => a.Descendants("category")
                .Any(c => (string)c.Attribute(AndroidNs + "name") == "android.intent.category.LAUNCHER"));
            Type launcherType = ComponentType((string)launcher?.Attribute(AndroidNs + "name"))
                ?? throw new InvalidOperationException("The manifest names no launcher activity.");
            Post(() => Launch(Application, new Intent(Application, launcherType) { Action = "android.intent.action.MAIN" }, -1));
        });

        /// <summary>The app's class for a manifest name: its [Activity(Name=...)], its full name, or a name starting with '.'.</summary>
        static Type ComponentType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return _app.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttribute<ActivityAttribute>()?.Name == name || t.FullName == name
                || (name.StartsWith(".") && t.FullName.EndsWith(name)));
        }

        /// <summary>Runs the action on the UI thread, now when already on it.</summary>
        public static void RunOnUiThread(Action action)
        {
            if (UiThread.IsMainThread)
            {
                action();
            }
            else
            {
                UiThread.Post(action);
            }
        }

        static void Post(Action action) => UiThread.Post(action);

        /// <summary>The user pressed the back key.</summary>
        public static void Back() => Post(() => Current?.OnBackPressed());

        /// <summary>The options menu of the current activity, as the action bar shows it (null when it shows none).</summary>
        public static IMenu OptionsMenu() => UiThread.Invoke(() =>
        {
            var activity = Current;
            if (activity != null && activity.OptionsMenu == null)
            {
                var menu = new Menu();
                activity.OptionsMenu = activity.PerformCreateOptionsMenu(menu) ? menu : new Menu();
            }
            return activity?.OptionsMenu;
        });

        /// <summary>The user tapped an item of the options menu.</summary>
        public static void SelectMenuItem(IMenuItem item) => Post(() => Current?.PerformOptionsItemSelected(item));

        /// <summary>The user tapped the action bar's up (home) button.</summary>
        public static void Up() => SelectMenuItem(new Menu().Add(0, Android.Resource.Id.Home, 0, "Up"));

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            intent = new Intent(intent);
            Post(() => Launch(from, intent, requestCode));
        }

        static void Launch(Context from, Intent intent, int requestCode)
        {
            Type type = intent.Component?.Type;
            // Android resolves an intent with no component against the intent filters of installed
            // apps, this app's own included; here any such intent only shows a device dialog.
            if (type == null)
            {
                // An activity of another app (the system settings, a browser): shown as a screen of its own.
                var dialog = new DeviceDialog { Title = intent.Action, Message = intent.Data?.ToString() };
                if (intent.Extras is Bundle extras)
                {
                    dialog.Message += string.Join(", ", extras.KeySet().Select(k => $"{k}={extras.Get(k)}"));
                }
                dialog.Buttons.Add("Back");
                DeviceScreen.Show(dialog);
                return;
            }
            var existing = Activities.LastOrDefault(a => a.GetType() == type);
            var previous = Current;
            if (existing != null && existing != previous && intent.Flags.HasFlag(ActivityFlags.ReorderToFront))
            {
                previous.PerformPause();
                lock (_activities)
                {
                    _activities.Remove(existing);
                    _activities.Add(existing);
                }
                existing.Intent = intent;
                existing.PerformNewIntent(intent);
                existing.PerformStart();
                existing.PerformResume();
                previous.PerformStop();
                return;
            }
            bool singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop);
            if (existing != null && (intent.Flags.HasFlag(ActivityFlags.ClearTop) || (singleTop && existing == Current)))
            {
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse().ToList())
                {
                    Remove(above);
                }
                if (singleTop)
                {
                    existing.Intent = intent;
                    existing.PerformNewIntent(intent);
                    return;
                }
                Remove(existing);
            }
            previous = Current;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.RequestCode = requestCode;
            activity.Caller = from as Activity;
            lock (_activities)
            {
                _activities.Add(activity);
            }
            // The saved state is always null here, unlike Android, which passes the Bundle saved
            // by OnSaveInstanceState when it recreates an activity.
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            previous?.PerformStop();
        }

        internal static void Finish(Activity activity) => Post(() => Remove(activity));

        static void Remove(Activity activity)
        {
            if (!Activities.Contains(activity))
            {
                return;
            }
            bool top = activity == Current;
            if (top)
            {
                activity.PerformPause();
            }
            lock (_activities)
            {
                _activities.Remove(activity);
            }
            activity.DeliverResult();
            if (top && Current != null)
            {
                Current.PerformStart();
                Current.PerformResume();
            }
            activity.PerformStop();
            activity.PerformDestroy();
        }

        /// <summary>
        /// Only the two runtime permissions can be denied here; any other permission counts as
        /// granted even when the manifest does not declare it, while Android denies permissions the
        /// manifest does not declare.
        /// </summary>
        internal static Permission CheckPermission(string permission) =>
            !RuntimePermissions.Contains(permission) || _granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>Asks the user on the screen for each permission not yet granted, as Android's dialog does.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var asked = permissions.Where(p => CheckPermission(p) == Permission.Denied).ToList();
            void Answer()
            {
                var results = permissions.Select(CheckPermission).ToArray();
                Post(() => activity.PerformRequestPermissionsResult(requestCode, permissions, results));
            }
            void Ask(int index)
            {
                if (index == asked.Count)
                {
                    Answer();
                    return;
                }
                var dialog = new DeviceDialog
                {
                    Title = $"Allow {Package.Label} to use {asked[index].Substring(asked[index].LastIndexOf('.') + 1)}?",
                };
                dialog.Buttons.Add("Allow");
                dialog.Buttons.Add("Don't allow");
                dialog.Answered = button =>
                {
                    if (button == "Allow")
                    {
                        _granted.Add(asked[index]);
                        Directory.CreateDirectory(DataDirectory);
                        File.WriteAllLines(GrantsFile, _granted);
                    }
                    // A refusal is not remembered here, so a later request asks again; current
                    // Android releases stop showing the dialog after the user refuses the same
                    // permission twice.
                    Ask(index + 1);
                };
                DeviceScreen.Show(dialog);
            }
            Ask(0);
        }

        static Service EnsureService(Type type)
        {
            if (!_services.TryGetValue(type, out var service))
            {
                service = (Service)Activator.CreateInstance(type);
                _services[type] = service;
                service.OnCreate();
            }
            return service;
        }

        internal static ComponentName StartService(Intent intent)
        {
            intent = new Intent(intent);
            Post(() =>
            {
                var service = EnsureService(intent.Component.Type);
                _started.Add(intent.Component.Type);
                // The flags are always 0 and the returned StartCommandResult is ignored here;
                // Android passes Redelivery or Retry when it delivers an intent again and uses the
                // result to decide whether to restart a killed service.
                service.OnStartCommand(intent, 0, ++_startId);
            });
            return intent.Component;
        }

        internal static bool StopService(Intent intent)
        {
            bool running = _services.ContainsKey(intent.Component.Type);
            Post(() =>
            {
                _started.Remove(intent.Component.Type);
                DestroyIfUnused(intent.Component.Type);
            });
            return running;
        }

        internal static void StopService(Service service) => StopService(new Intent(service, service.GetType()));

        internal static bool BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            intent = new Intent(intent);
            Type type = intent.Component.Type;
            Post(() =>
            {
                var service = EnsureService(type);
                if (!_binders.TryGetValue(type, out var binder))
                {
                    _binders[type] = binder = service.OnBind(intent);
                }
                _connections.Add((connection, type));
                if (binder != null)
                {
                    connection.OnServiceConnected(intent.Component, binder);
                }
            });
            return true;
        }

        internal static void UnbindService(IServiceConnection connection) => Post(() =>
        {
            foreach (var bound in _connections.Where(c => c.Connection == connection).ToList())
            {
                _connections.Remove(bound);
                DestroyIfUnused(bound.Service);
            }
        });

        static void DestroyIfUnused(Type type)
        {
            if (_services.TryGetValue(type, out var service) && !_started.Contains(type) && _connections.All(c => c.Service != type))
            {
                // OnUnbind runs only when the service is destroyed in this stub; Android calls it
                // once the last client unbinds, even while the service stays started.
                if (_binders.Remove(type))
                {
                    service.OnUnbind(new Intent(service, type));
                }
                _services.Remove(type);
                service.OnDestroy();
            }
        }

        internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((context, receiver, filter));
            }
            // Always null here; Android returns the current sticky broadcast that matches the
            // filter, if there is one.
            return null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>Delivers the broadcast on the UI thread to every receiver registered for its action.</summary>
        public static void SendBroadcast(Intent intent)
        {
            intent = new Intent(intent);
            Post(() =>
            {
                List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers;
                lock (_receivers)
                {
                    // Receivers are matched on the action alone here; Android's IntentFilter also
                    // checks categories and data.
                    receivers = _receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
                }
                foreach (var (context, receiver, _) in receivers)
                {
                    receiver.OnReceive(context, intent);
                }
            });
        }

        internal static object GetSystemService(Context context, string name) => name switch
        {
            Context.NotificationService => NotificationManager.FromContext(context),
            Context.UsbService => Android.Hardware.Usb.UsbManager.Instance,
            Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            Context.LayoutInflaterService => Android.Views.LayoutInflater.From(context),
            Context.VibratorService => Vibrator.FromContext(context),
            Context.ActivityService => new ActivityManager(),
            _ => null,
        };
    }
}
