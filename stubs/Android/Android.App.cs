// Stand-in for Mono.Android's Android.App: Application, Activity, Service and the manifest attributes.
// The device drives their life cycles through AndroidHost.Device.ActivityThread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidHost.Device;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Application : ContextWrapper
    {
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static Context Context => ActivityThread.Application;

        public virtual void OnCreate()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTerminate()
        {
        }
    }

    public class Activity : ContextWrapper
    {
        internal int RequestCode = -1;
        internal Activity Caller;
        Result _resultCode = Result.Canceled;
        Intent _resultData;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        internal bool IsResumed { get; private set; }

        public virtual Application Application => ActivityThread.Application;

        public Window Window => _window ??= new Window(this);

        Window _window;

        public string Title
        {
            get => _title ?? GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
            set => _title = value;
        }

        string _title;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual void SetContentView(int layoutResID)
        {
            Window.DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.DecorView);
        }

        public virtual void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
        }

        public T FindViewById<T>(int id)
            where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>The options menu, made once and kept until invalidated, as Android keeps it.</summary>
        internal IMenu OptionsMenu;

        public void InvalidateOptionsMenu() => OptionsMenu = null;

        internal virtual bool PerformCreateOptionsMenu(IMenu menu) => OnCreateOptionsMenu(menu);

        internal virtual bool PerformOptionsItemSelected(IMenuItem item) => Menu.InvokeListener(item) || OnOptionsItemSelected(item);

        /// <summary>
        /// Overrides of the life-cycle methods that skip the base call still work here, unlike
        /// Android, which throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityThread.Finish(this);
        }

        public void SetResult(Result resultCode, Intent data = null)
        {
            _resultCode = resultCode;
            _resultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) =>
            ActivityThread.StartActivity(this, intent, requestCode);

        public void RunOnUiThread(Action action) => ActivityThread.RunOnUiThread(action);

        /// <summary>
        /// The request code is not checked here; Android throws IllegalArgumentException when it is
        /// negative.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            ActivityThread.RequestPermissions(this, permissions, requestCode);

        // Called by the device (ActivityThread) as Android's framework calls the life cycle.
        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformStart() => OnStart();

        internal void PerformResume()
        {
            IsResumed = true;
            OnResume();
        }

        internal void PerformPause()
        {
            IsResumed = false;
            OnPause();
        }

        internal void PerformStop() => OnStop();

        internal void PerformDestroy()
        {
            OnDestroy();
            IsDestroyed = true;
        }

        /// <summary>A finishing activity started for a result hands it to the activity that started it.</summary>
        internal void DeliverResult()
        {
            if (Caller != null && RequestCode >= 0)
            {
                Caller.OnActivityResult(RequestCode, _resultCode, _resultData);
            }
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);

        internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract class Service : ContextWrapper
    {
        public virtual Application Application => ActivityThread.Application;

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) =>
            StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) => false;

        public virtual void OnDestroy()
        {
        }

        public void StopSelf() => ActivityThread.StopService(this);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool FullBackupContent { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) => Name = name;

        public string Name { get; }
        public string Resource { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
    }
}

namespace Android.App
{
    public enum Importance
    {
        Foreground = 100,
        Cached = 400,
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>The app's process is in the foreground while one of its activities is resumed.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState) =>
            outState.Importance = ActivityThread.Activities.Any(a => a.IsResumed) ? Importance.Foreground : Importance.Cached;

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            /// <summary>
            /// Only Foreground or Cached is set here, depending on whether any activity is resumed;
            /// Android also reports levels such as Visible, Service and ForegroundService.
            /// </summary>
            public Importance Importance { get; set; }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
    }

    /// <summary>An intent held for later: the same request code and intent give the same pending intent.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> _all = new List<PendingIntent>();
        readonly Context _context;
        readonly bool _activity;
        readonly int _requestCode;
        readonly PendingIntentFlags _flags;
        Intent _intent;

        PendingIntent(Context context, bool activity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            _context = context;
            _activity = activity;
            _requestCode = requestCode;
            _intent = new Intent(intent);
            _flags = flags;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(new PendingIntent(context, true, requestCode, intent, flags));

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get(new PendingIntent(context, false, requestCode, intent, flags));

        static PendingIntent Get(PendingIntent wanted)
        {
            lock (_all)
            {
                // Two intents count as the same here when their action and component type match;
                // Android's comparison also takes data, type and categories into account, though
                // likewise not extras.
                var existing = _all.FirstOrDefault(p => p._activity == wanted._activity && p._requestCode == wanted._requestCode
                    && p._intent.Action == wanted._intent.Action && p._intent.Component?.Type == wanted._intent.Component?.Type);
                if (existing == null)
                {
                    _all.Add(wanted);
                    return wanted;
                }
                if (wanted._flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    // The whole intent is replaced here; Android's UpdateCurrent keeps the
                    // existing intent and replaces only its extras.
                    existing._intent = wanted._intent;
                }
                return existing;
            }
        }

        public void Send() => Send(null);

        /// <summary>Starts or broadcasts the intent; a mutable one takes the extras of fillIn.</summary>
        internal void Send(Intent fillIn)
        {
            var intent = new Intent(_intent);
            // Only the extras of fillIn are merged here; Android's fill-in can also supply fields
            // such as the action or data that the held intent leaves unset.
            if (fillIn?.Extras is Bundle extras && _flags.HasFlag(PendingIntentFlags.Mutable))
            {
                intent.PutExtras(extras);
            }
            if (_activity)
            {
                ActivityThread.StartActivity(_context, intent, -1);
            }
            else
            {
                ActivityThread.SendBroadcast(intent);
            }
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; set; }

        public long[] VibrationPattern { get; private set; }

        public Android.Net.Uri Sound { get; private set; }

        public void SetVibrationPattern(long[] vibrationPattern) => VibrationPattern = vibrationPattern;

        /// <summary>
        /// The audio attributes are ignored here; Android keeps them with the sound.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
    }

    /// <summary>A built notification (see NotificationCompat.Builder).</summary>
    public class Notification : Java.Lang.Object
    {
        internal string ChannelId;
        internal string Title;
        internal string Text;
        internal int Number;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;
        internal List<(string Title, PendingIntent Intent)> Actions = new List<(string, PendingIntent)>();
    }

    /// <summary>The status bar: channels and posted notifications, shown on the device screen.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        static readonly NotificationManager Instance = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        NotificationManager()
        {
        }

        public static NotificationManager FromContext(Context context) => Instance;

        /// <summary>None while the user has not allowed notifications (Android 13's POST_NOTIFICATIONS).</summary>
        public NotificationImportance Importance =>
            ActivityThread.CheckPermission(Manifest.Permission.PostNotifications) == Permission.Granted
                ? NotificationImportance.Default
                : NotificationImportance.None;

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
            {
                return _channels.TryGetValue(channelId, out var channel) ? channel : null;
            }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // A channel whose id already exists is left as it was here; Android updates its
                // name and description and may lower its importance.
                _channels.TryAdd(channel.Id, channel);
            }
        }

        /// <summary>Posts the notification, unless notifications or its channel are blocked or the channel does not exist.</summary>
        public void Notify(int id, Notification notification)
        {
            var channel = notification.ChannelId == null ? null : GetNotificationChannel(notification.ChannelId);
            if (Importance == NotificationImportance.None || channel == null || channel.Importance == NotificationImportance.None)
            {
                DeviceScreen.Log("NotificationService", $"No notification {id} posted (channel {notification.ChannelId ?? "none"})");
                return;
            }
            var shown = new DeviceNotification
            {
                Id = id,
                Channel = channel.Name,
                Title = notification.Title,
                Text = notification.Text,
                Number = notification.Number,
            };
            shown.Actions.AddRange(notification.Actions.Select(a => a.Title));
            shown.Tapped = action =>
            {
                var target = action == null ? notification.ContentIntent : notification.Actions.First(a => a.Title == action).Intent;
                if (action == null && notification.AutoCancel)
                {
                    DeviceScreen.Cancel(id);
                }
                target?.Send();
            };
            DeviceScreen.Notify(shown);
        }

        public void Cancel(int id) => DeviceScreen.Cancel(id);

        public void CancelAll() => DeviceScreen.Cancel(null);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    /// <summary>A dialog window: shown on the device screen until answered or dismissed.</summary>
    public class Dialog : Java.Lang.Object
    {
        DeviceDialog _shown;

        public event EventHandler DismissEvent;

        /// <summary>What the device shows; Answered is called with the button the user chose.</summary>
        protected virtual DeviceDialog CreateScreen() => new DeviceDialog();

        protected virtual void OnAnswered(DeviceDialog dialog, string button)
        {
        }

        public void Show()
        {
            if (_shown != null)
            {
                return;
            }
            var dialog = CreateScreen();
            dialog.Answered = button =>
            {
                _shown = null;
                if (button != null)
                {
                    OnAnswered(dialog, button);
                }
                DismissEvent?.Invoke(this, EventArgs.Empty);
            };
            _shown = dialog;
            DeviceScreen.Show(dialog);
        }

        public void Dismiss()
        {
            if (_shown != null)
            {
                DeviceScreen.Answer(_shown, null);
            }
        }
    }

    public class AlertDialog : Dialog
    {
        string _title;
        View _view;
        readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> _buttons =
            new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        protected override DeviceDialog CreateScreen()
        {
            var dialog = new DeviceDialog { Title = _title, View = _view };
            dialog.Buttons.AddRange(_buttons.Select(b => b.Text));
            return dialog;
        }

        protected override void OnAnswered(DeviceDialog dialog, string button)
        {
            var chosen = _buttons.FirstOrDefault(b => b.Text == button);
            chosen.Handler?.Invoke(this, new DialogClickEventArgs(chosen.Which));
        }

        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Create returns this one dialog every time here, unlike Android's builder, which
            /// makes a new AlertDialog on each call.
            /// </summary>
            readonly AlertDialog _dialog = new AlertDialog();

            /// <summary>
            /// The context is ignored here; Android takes the dialog's theme from it.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                _dialog._title = title;
                return this;
            }

            public Builder SetView(View view)
            {
                _dialog._view = view;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons.Add((text, -2, handler));
                return this;
            }

            public AlertDialog Create() => _dialog;
        }
    }

    /// <summary>A date picker: the user types the date (yyyy-MM-dd) and answers OK.</summary>
    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;
        readonly DateTime _initial;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            _callBack = callBack;
            _initial = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        protected override DeviceDialog CreateScreen()
        {
            var dialog = new DeviceDialog { Title = "Date" };
            dialog.Fields.Add("date");
            dialog.Values["date"] = _initial.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            dialog.Buttons.AddRange(new[] { "OK", "Cancel" });
            return dialog;
        }

        protected override void OnAnswered(DeviceDialog dialog, string button)
        {
            if (button == "OK" && DateTime.TryParseExact(dialog.Values["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                _callBack?.Invoke(this, new DateSetEventArgs(date.Year, date.Month - 1, date.Day));
            }
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                Month = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            /// <summary>Zero-based, as Android gives it.</summary>
            public int Month { get; }

            public int DayOfMonth { get; }
        }
    }

    /// <summary>A time picker: the user types the time (HH:mm) and answers OK.</summary>
    public class TimePickerDialog : Dialog
    {
        readonly EventHandler<TimeSetEventArgs> _callBack;
        readonly TimeSpan _initial;

        /// <summary>
        /// The is24HourView argument is ignored here, so the time is always typed as 24-hour HH:mm,
        /// while Android shows AM and PM when it is false.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
        {
            _callBack = callBack;
            _initial = new TimeSpan(hourOfDay, minute, 0);
        }

        protected override DeviceDialog CreateScreen()
        {
            var dialog = new DeviceDialog { Title = "Time" };
            dialog.Fields.Add("time");
            dialog.Values["time"] = _initial.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
            dialog.Buttons.AddRange(new[] { "OK", "Cancel" });
            return dialog;
        }

        protected override void OnAnswered(DeviceDialog dialog, string button)
        {
            if (button == "OK" && TimeSpan.TryParseExact(dialog.Values["time"], @"h\:mm", CultureInfo.InvariantCulture, out var time) && time.TotalHours < 24)
            {
                _callBack?.Invoke(this, new TimeSetEventArgs(time.Hours, time.Minutes));
            }
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}
