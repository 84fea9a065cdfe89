// Stand-in for Xamarin.Essentials (the served package is a reference assembly that throws off a
// device): Platform, Connectivity (this machine's network state; the device's airplane mode),
// Browser, Email and PhoneDialer (their apps shown on the device screen), Permissions, DeviceInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidHost.Device;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static readonly Dictionary<int, TaskCompletionSource<Permission[]>> _requests = new Dictionary<int, TaskCompletionSource<Permission[]>>();
        static int _nextRequestCode = 1100;

        /// <summary>The activity on the screen.</summary>
        public static Activity CurrentActivity => ActivityThread.Current;

        /// <summary>
        /// Does nothing here, because CurrentActivity comes from ActivityThread.Current instead.
        /// Xamarin.Essentials records the activity passed in and follows later ones through
        /// life-cycle callbacks.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            TaskCompletionSource<Permission[]> request;
            lock (_requests)
            {
                if (!_requests.Remove(requestCode, out request))
                {
                    return;
                }
            }
            request.TrySetResult(grantResults);
        }

        /// <summary>Asks the current activity for the permissions; the answer comes back through OnRequestPermissionsResult.</summary>
        internal static Task<Permission[]> RequestPermissionsAsync(string[] permissions)
        {
            var request = new TaskCompletionSource<Permission[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            int code;
            lock (_requests)
            {
                code = _nextRequestCode++;
                _requests[code] = request;
            }
            var activity = CurrentActivity ?? throw new NullReferenceException("The current Activity can not be detected. Ensure that you have called Init in your Activity or Application class.");
            activity.RequestPermissions(permissions, code);
            return request.Task;
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> _changed;
        static NetworkAccess _last;

        /// <summary>Internet while this machine has a working network interface besides loopback (and airplane mode is off).</summary>
        public static NetworkAccess NetworkAccess =>
            !AirplaneMode.On && NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet
                : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (_changed == null)
                {
                    _last = NetworkAccess;
                    NetworkChange.NetworkAddressChanged += OnChanged;
                    NetworkChange.NetworkAvailabilityChanged += OnChanged;
                    AirplaneMode.Changed += OnChanged;
                }
                _changed += value;
            }
            remove => _changed -= value;
        }

        static void OnChanged(object sender, EventArgs e)
        {
            // access is only Internet or None in this stub. Xamarin.Essentials can also report
            // Local or ConstrainedInternet from Android's ConnectivityManager.
            var access = NetworkAccess;
            if (access != _last)
            {
                _last = access;
                _changed?.Invoke(null, new ConnectivityChangedEventArgs(access));
            }
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>The browser opens the page, shown on the device screen until the user goes back.</summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // launchMode is ignored here. Xamarin.Essentials opens a custom tab for
            // SystemPreferred and starts the browser app for External.
            OtherApp.Show("Browser", new Uri(uri).ToString());
            return Task.CompletedTask;
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            OtherApp.Show("Email", $"To: {string.Join(", ", to ?? Array.Empty<string>())}\nSubject: {subject}\n{body}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            OtherApp.Show("Phone", number);
        }
    }

    /// <summary>Another app started by the app: shown on the screen until the user goes back.</summary>
    static class OtherApp
    {
        public static void Show(string app, string content)
        {
            var dialog = new DeviceDialog { Title = app, Message = content };
            dialog.Buttons.Add("Back");
            DeviceScreen.Show(dialog);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>A permission made of Android runtime permissions: granted when all of them are.</summary>
        public abstract class BasePlatformPermission : BasePermission
        {
            protected abstract string[] RequiredPermissions { get; }

            /// <summary>
            /// The manifest is not consulted here. Xamarin.Essentials throws PermissionException
            /// when a required permission is not declared in it.
            /// </summary>
            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(RequiredPermissions.All(p => ActivityThread.CheckPermission(p) == Permission.Granted)
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied);

            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync().ConfigureAwait(false) == PermissionStatus.Granted)
                {
                    return PermissionStatus.Granted;
                }
                var results = await Platform.RequestPermissionsAsync(RequiredPermissions).ConfigureAwait(false);
                return results.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }

        public class Camera : BasePlatformPermission
        {
            protected override string[] RequiredPermissions => new[] { "android.permission.CAMERA" };
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public override string ToString() => _name ?? "";
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}

namespace AndroidHost.Device
{
    /// <summary>The device's airplane mode: while on, the app sees no network.</summary>
    public static class AirplaneMode
    {
        static bool _on;

        internal static event EventHandler Changed;

        public static bool On
        {
            get => _on;
            set
            {
                _on = value;
                Changed?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
