// Stand-in for Microsoft.AppCenter (with Analytics and Crashes): events and errors are written to the
// device log. Until AppCenter.Start they are not sent, as with the real SDK, and the log says so.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost.Device;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        internal static bool Started { get; private set; }
        static string _userId;

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            DeviceScreen.Log("AppCenter", $"Started ({string.Join(", ", services.Select(s => s.Name))})");
        }

        public static void SetUserId(string userId) => _userId = userId;

        internal static void Log(string text) =>
            DeviceScreen.Log("AppCenter", Started ? $"{text} (user {_userId})" : $"{text} (not sent: App Center is not started)");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Log($"Event {name}" + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception) => AppCenter.Log($"Error {exception}");
    }
}
