// Part of the Android host stand-in: what the device shows besides the app's own views
// (dialogs, sheets, sign-in forms, toasts, notifications, log lines). Stand-ins post here;
// the device (stubs/AndroidHost) prints it and answers it with the user's typed commands.
using System;
using System.Collections.Generic;

namespace AndroidHost.Device
{
    /// <summary>A dialog on the screen: a title, a message, text fields, and the buttons that answer it.</summary>
    public class DeviceDialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>Names of the text fields the user can type into, in order.</summary>
        public List<string> Fields { get; } = new List<string>();
        /// <summary>What the user typed, by field name.</summary>
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        /// <summary>The answers, in order (for an action sheet: its options, then cancel).</summary>
        public List<string> Buttons { get; } = new List<string>();
        /// <summary>Called once with the chosen button's text (null when dismissed with back).</summary>
        public Action<string> Answered { get; set; }

        /// <summary>The dialog's own views (an Android.Views.View), if it has any.</summary>
        public object View { get; set; }
    }

    /// <summary>A notification in the status bar: tapping it or one of its actions runs Tapped.</summary>
    public class DeviceNotification
    {
        public int Id { get; set; }
        public string Channel { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int Number { get; set; }
        /// <summary>The titles of the notification's action buttons.</summary>
        public List<string> Actions { get; } = new List<string>();
        /// <summary>Called with the tapped action's title, or null for a tap on the notification itself.</summary>
        public Action<string> Tapped { get; set; }
    }

    public static class DeviceScreen
    {
        static readonly object Gate = new object();
        static readonly List<DeviceDialog> _dialogs = new List<DeviceDialog>();
        static readonly List<string> _toasts = new List<string>();
        static readonly List<DeviceNotification> _notifications = new List<DeviceNotification>();

        /// <summary>Raised whenever what the device shows changes.</summary>
        public static event Action Changed;

        public static IReadOnlyList<DeviceDialog> Dialogs { get { lock (Gate) return _dialogs.ToArray(); } }

        public static void Show(DeviceDialog dialog)
        {
            lock (Gate) _dialogs.Add(dialog);
            Changed?.Invoke();
        }

        /// <summary>Closes the dialog with the given answer and hands the answer to whoever opened it.</summary>
        public static void Answer(DeviceDialog dialog, string button)
        {
            lock (Gate) { if (!_dialogs.Remove(dialog)) return; }
            dialog.Answered?.Invoke(button);
            Changed?.Invoke();
        }

        public static IReadOnlyList<DeviceNotification> Notifications { get { lock (Gate) return _notifications.ToArray(); } }

        /// <summary>Shows the notification, replacing one with the same id.</summary>
        public static void Notify(DeviceNotification notification)
        {
            lock (Gate)
            {
                _notifications.RemoveAll(n => n.Id == notification.Id);
                _notifications.Add(notification);
            }
            Changed?.Invoke();
        }

        /// <summary>Removes the notifications with the id, or all of them when id is null.</summary>
        public static void Cancel(int? id)
        {
            lock (Gate) _notifications.RemoveAll(n => id == null || n.Id == id);
            Changed?.Invoke();
        }

        public static void Toast(string text)
        {
            lock (Gate) _toasts.Add(text);
            Changed?.Invoke();
        }

        /// <summary>The toasts shown since the last call; the device prints them once.</summary>
        public static IReadOnlyList<string> TakeToasts()
        {
            lock (Gate) { var shown = _toasts.ToArray(); _toasts.Clear(); return shown; }
        }

        /// <summary>A line of the device log (logcat).</summary>
        public static void Log(string tag, string text) => Console.Error.WriteLine($"[{tag}] {text}");
    }
}
