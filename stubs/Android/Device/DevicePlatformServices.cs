// Part of the Android host stand-in: Xamarin.Forms' platform services as Forms.Init installs them
// on Android (main-thread queue, timers, named sizes), run by the device's UI thread.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Device
{
    public class DevicePlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly string _storeFolder;

        public DevicePlatformServices(string storeFolder = null)
        {
            _storeFolder = storeFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AndroidHost", "IsolatedStorage");
        }

        public bool IsInvokeRequired => !UiThread.IsMainThread;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        /// <summary>
        /// Always Light here, while Xamarin.Forms on Android reads the night-mode bits of the
        /// current configuration and can give Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        public Ticker CreateTicker() => new DeviceTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Any name gives Color.Default here, while Xamarin.Forms on Android maps its named system
        /// colors to the platform's colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(_storeFolder);

        /// <summary>
        /// Only a toast is shown here, while Xamarin.Forms on Android starts an activity with an
        /// ACTION_VIEW intent for the uri.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceScreen.Toast("Opened " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            UiThread.PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        // No native views on this device: nothing to measure.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>Animation frames, about 60 a second, signalled on the UI thread.</summary>
        class DeviceTicker : Ticker
        {
            Timer _timer;
            int _pending;

            protected override void EnableTimer()
            {
                _timer = new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _pending, 1) == 0)
                        UiThread.Post(() => { _pending = 0; SendSignals(); });
                }, null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        class FolderStore : IIsolatedStorageFile
        {
            readonly string _root;

            public FolderStore(string root) => _root = root;

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                // Missing parent folders are created here, while IsolatedStorageFile.OpenFile
                // throws for a folder that does not exist.
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
