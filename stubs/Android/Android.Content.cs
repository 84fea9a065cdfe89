// Stand-in for Mono.Android's Android.Content (Context, Intent, IntentFilter, BroadcastReceiver,
// IServiceConnection, ComponentName), Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidHost.Device;

namespace Android.Content
{
    /// <summary>The app's view of the device; every call goes to the device's <see cref="ActivityThread"/>.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string UsbService = "usb";
        public const string VibratorService = "vibrator";

        protected Context()
        {
        }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public virtual Context ApplicationContext => (Context)ActivityThread.Application ?? this;

        public virtual string PackageName => ActivityThread.Package.Name;

        public virtual PackageManager PackageManager => ActivityThread.Package;

        public virtual ApplicationInfo ApplicationInfo => ActivityThread.Package.ApplicationInfo;

        public virtual Resources Resources => Resources.System;

        public virtual Resources.Theme Theme => Resources.Theme.Default;

        /// <summary>The context this one wraps: on this device every component runs on the application.</summary>
        public virtual Context BaseContext => ApplicationContext;

        public virtual object GetSystemService(string name) => ActivityThread.GetSystemService(this, name);

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent, -1);

        public virtual ComponentName StartService(Intent service) => ActivityThread.StartService(service);

        public virtual bool StopService(Intent service) => ActivityThread.StopService(service);

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) =>
            ActivityThread.BindService(service, conn, flags);

        public virtual void UnbindService(IServiceConnection conn) => ActivityThread.UnbindService(conn);

        public virtual void SendBroadcast(Intent intent) => ActivityThread.SendBroadcast(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) =>
            ActivityThread.RegisterReceiver(this, receiver, filter);

        /// <summary>
        /// The flags argument is ignored in this stub, so the receiver is registered the same way
        /// as with the two-argument overload; on Android the flags decide whether other apps can
        /// send broadcasts to the receiver.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) =>
            ActivityThread.RegisterReceiver(this, receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityThread.UnregisterReceiver(receiver);

        public virtual Permission CheckSelfPermission(string permission) => ActivityThread.CheckPermission(permission);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
    }

    [Flags]
    public enum ReceiverFlags
    {
        Exported = 2,
        NotExported = 4,
    }

    [Flags]
    public enum ActivityFlags
    {
        ReorderToFront = 0x00020000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            PackageName = context.PackageName;
            Type = type;
        }

        public string PackageName { get; }

        public Type Type { get; }

        public string ClassName => Type.FullName;
    }

    public class Intent : Java.Lang.Object
    {
        Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Component = other.Component;
            Flags = other.Flags;
            Data = other.Data;
            if (other._extras != null)
            {
                _extras = new Bundle(other._extras);
            }
        }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public Android.Net.Uri Data { get; set; }

        /// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        Intent Put(string name, object value)
        {
            (_extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>Limits the intent to the package: every intent here stays within the app.</summary>
        public Intent SetPackage(string packageName) => this;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            (_extras ??= new Bundle()).PutAll(extras);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, double value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);

        public double GetDoubleExtra(string name, double defaultValue) => _extras == null ? defaultValue : _extras.GetDouble(name, defaultValue);

        public int[] GetIntArrayExtra(string name) => _extras?.GetIntArray(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        /// <summary>
        /// This stub adds the action again even if the filter already has it, while Android's
        /// addAction skips an action the filter already holds.
        /// </summary>
        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int Uid { get; internal set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    /// <summary>The installed app's package, read from its AndroidManifest.xml.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager(string name, string label, string versionName, int versionCode)
        {
            Name = name;
            Label = label ?? name;
            _info = new PackageInfo { PackageName = name, VersionName = versionName, VersionCode = versionCode };
        }

        readonly PackageInfo _info;

        internal string Name { get; }

        /// <summary>The app's name as the launcher shows it.</summary>
        internal string Label { get; }

        /// <summary>
        /// Every package here reports the same fixed uid; on Android the system assigns the uid
        /// when the app is installed.
        /// </summary>
        internal ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo { Uid = 10123 };

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here, so any other name throws
            // NameNotFoundException even if it is installed, and the flags are ignored; on Android
            // the info of any installed package is returned, with activities filled in when asked
            // for.
            if (packageName != Name)
            {
                throw new NameNotFoundException(packageName);
            }
            return _info;
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public AssetManager Assets { get; } = new AssetManager();

        public class Theme : Java.Lang.Object
        {
            internal static readonly Theme Default = new Theme();

            /// <summary>The theme's value of the attribute: here the attribute's own resource.</summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                // This stub never looks in a theme: it copies the attribute id into ResourceId and
                // always returns true, whereas Android resolves the attribute through the theme
                // and returns false when the theme does not define it.
                outValue.ResourceId = resid;
                return true;
            }
        }
    }

    /// <summary>The app's assets: the files under Assets/ in the app's folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(ActivityThread.AppDirectory, "Assets", fileName));
    }
}
