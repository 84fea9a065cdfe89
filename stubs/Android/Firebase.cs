// Stand-in for Firebase Cloud Messaging on Android (Firebase.Messaging, the Android.Gms task it
// returns and the Android.Gms.Extensions that await it) and Plugin.CurrentActivity. The token is
// made once per install and kept in the app's data folder; the device delivers push messages to the
// app's messaging service (AndroidHost.Device.Push).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidHost.Device;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object, IParcelable
    {
        internal RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = new Dictionary<string, string>(data);
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Handles the messaging events FCM starts it with, on a worker thread, then stops.</summary>
    public class FirebaseMessagingService : Service
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        internal const string NewTokenEvent = "com.google.firebase.messaging.NEW_TOKEN";

        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Task.Run(() =>
            {
                try
                {
                    if (intent.Action == NewTokenEvent)
                    {
                        OnNewToken(intent.GetStringExtra("token"));
                    }
                    else
                    {
                        OnMessageReceived((RemoteMessage)intent.GetParcelableExtra("message"));
                    }
                }
                catch (Exception e)
                {
                    DeviceScreen.Log("FirebaseMessaging", "Messaging service failed: " + e);
                }
                finally
                {
                    StopSelf();
                }
            });
            return StartCommandResult.NotSticky;
        }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly object Gate = new object();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>The install's token: made on first use (and then handed to the app's messaging service).</summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(Task.Run<Java.Lang.Object>(() =>
        {
            string file = Path.Combine(ActivityThread.DataDirectory, "firebase-token");
            lock (Gate)
            {
                if (File.Exists(file))
                {
                    return File.ReadAllText(file);
                }
                string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=') + ":APA91b" + Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, token);
                Push.Start(FirebaseMessagingService.NewTokenEvent, intent => intent.PutExtra("token", token));
                return token;
            }
        }));
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> inner) => Inner = inner;

        internal System.Threading.Tasks.Task<Java.Lang.Object> Inner { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}

namespace AndroidHost.Device
{
    /// <summary>Firebase's side of the device: push messages for the app.</summary>
    public static class Push
    {
        /// <summary>Delivers a data message to the app's messaging service.</summary>
        public static void Deliver(IDictionary<string, string> data, string from = "sender") =>
            Start(Firebase.Messaging.FirebaseMessagingService.MessagingEvent,
                intent => intent.PutExtra("message", new Firebase.Messaging.RemoteMessage(from, data)));

        /// <summary>Starts the app's service that handles com.google.firebase.MESSAGING_EVENT.</summary>
        internal static void Start(string action, Action<Intent> fill)
        {
            var type = ActivityThread.AppAssembly?.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(Firebase.Messaging.FirebaseMessagingService.MessagingEvent)));
            if (type == null)
            {
                DeviceScreen.Log("FirebaseMessaging", "The app has no messaging service");
                return;
            }
            var intent = new Intent(ActivityThread.Application, type) { Action = action };
            fill(intent);
            ActivityThread.Application.StartService(intent);
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        Context AppContext { get; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        /// <summary>Follows the activity on the screen once initialized with the application.</summary>
        class CurrentActivityImplementation : ICurrentActivity
        {
            Application _application;

            public Activity Activity => _application == null ? null : ActivityThread.Current;

            public Context AppContext => _application;

            public void Init(Application application) => _application = application;
        }
    }
}
