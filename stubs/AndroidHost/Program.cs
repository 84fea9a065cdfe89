// The device: an Android phone with the app installed, played on the console. It starts the app as
// Android does, runs its UI thread, prints the screen and passes the user's typed touches to the app.
using System;
using System.Globalization;
using System.IO;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using AndroidHost.Device;
using ReactiveUI;

namespace AndroidHost
{
    public static class Phone
    {
        static readonly object Gate = new object();
        static string _printed;

        /// <summary>Where the screen is printed.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The screen as last printed: its numbers are the ones the user's touches name.</summary>
        public static Screen Shown { get; private set; } = new Screen();

        /// <summary>Boots the phone with the app's data in the folder (BRADARIO_DEVICE_DATA, else ~/.bradario-device):
        /// the app's LocalApplicationData, kept from one run to the next.</summary>
        public static void Start(string dataFolder = null)
        {
            dataFolder ??= Environment.GetEnvironmentVariable("BRADARIO_DEVICE_DATA") is { Length: > 0 } set
                ? set
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bradario-device");
            dataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            // Set on the UI thread: under a test runner ReactiveUI keeps the scheduler per thread.
            UiThread.Invoke(() => RxApp.MainThreadScheduler = new SynchronizationContextScheduler(UiThread.Context));
            ActivityThread.Start(Assembly.Load("BradaRio"));
            Settle();
        }

        /// <summary>Runs one command line and prints the screen after it; false when the user quits.
        /// While the user waits, the screen shows what the app changes.</summary>
        public static bool Do(string line)
        {
            if (line.StartsWith("wait ", StringComparison.OrdinalIgnoreCase))
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5), CultureInfo.InvariantCulture)));
            }
            else
            {
                lock (Gate)
                {
                    if (!Touches.Run(line))
                    {
                        return false;
                    }
                    Settle();
                }
            }
            Print(true);
            return true;
        }

        /// <summary>Waits until the screen shows the text, or the seconds have passed; returns the screen then.</summary>
        public static Screen WaitFor(string text, double seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            var screen = Print(false);
            while (!screen.Text.Contains(text, StringComparison.OrdinalIgnoreCase) && DateTime.UtcNow < end)
            {
                Thread.Sleep(100);
                screen = Print(false);
            }
            return screen;
        }

        /// <summary>Waits until the UI thread has run what the last touch started.</summary>
        static void Settle()
        {
            for (int i = 0; i < 20; i++)
            {
                UiThread.WaitIdle(TimeSpan.FromSeconds(10));
                Thread.Sleep(100);
                if (UiThread.WaitIdle(TimeSpan.Zero))
                {
                    return;
                }
            }
        }

        /// <summary>Prints the screen (with the toasts shown since) when it changed, or always.</summary>
        public static Screen Print(bool always) => Print(UiThread.Invoke(Screen.Read), always);

        static Screen Print(Screen screen, bool always)
        {
            lock (Gate)
            {
                var toasts = DeviceScreen.TakeToasts();
                if (always || toasts.Count > 0 || screen.Text != _printed)
                {
                    Out.WriteLine("----------------------------------------");
                    Out.Write(screen.Text);
                    foreach (var toast in toasts)
                    {
                        Out.WriteLine("Toast: " + toast);
                    }
                    Out.Flush();
                    _printed = screen.Text;
                    Shown = screen;
                }
                return screen;
            }
        }

        /// <summary>Prints the screen whenever the app changes it (once it holds still for a moment).</summary>
        static void Watch()
        {
            string previous = null;
            while (true)
            {
                Thread.Sleep(300);
                if (!UiThread.WaitIdle(TimeSpan.Zero) || !Monitor.TryEnter(Gate))
                {
                    continue;
                }
                try
                {
                    var now = UiThread.Invoke(Screen.Read);
                    if (now.Text == previous)
                    {
                        Print(now, false);
                    }
                    previous = now.Text;
                }
                finally
                {
                    Monitor.Exit(Gate);
                }
            }
        }

        static void Main()
        {
            Start();
            Print(true);
            new Thread(Watch) { IsBackground = true, Name = "screen" }.Start();
            string line;
            bool closed = false;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    Out.WriteLine("> " + line);
                }
                try
                {
                    if (!Do(line))
                    {
                        break;
                    }
                }
                catch (Exception e) when (e is FormatException || e is System.Text.Json.JsonException)
                {
                    Out.WriteLine("! " + e.Message);
                }
                // The phone stays on at its home screen, where notifications can still come and be tapped.
                if (ActivityThread.Current == null && !closed)
                {
                    Out.WriteLine("The app has closed.");
                }
                closed = ActivityThread.Current == null;
            }
        }
    }
}
