// Stand-in for Acr.UserDialogs: toasts, alerts and action sheets posted to the device screen
// (AndroidHost.Device.DeviceScreen), answered there by the user.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using AndroidHost.Device;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Toast(string message);
        void Toast(ToastConfig config);
        Task AlertAsync(string message, string title = null);
        void ActionSheet(ActionSheetConfig config);
    }

    public static class UserDialogs
    {
        static IUserDialogs _instance;

        /// <summary>
        /// The activity argument is ignored in this stub, while Acr.UserDialogs keeps the activity
        /// to show its dialogs on.
        /// </summary>
        public static void Init(Activity activity) => _instance = new DeviceUserDialogs();

        public static IUserDialogs Instance => _instance
            ?? throw new InvalidOperationException("[Acr.UserDialogs] In android, you must call UserDialogs.Init(Activity) from your first activity");
    }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;

        public string Message { get; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public Color? BackgroundColor { get; set; }
        public Color? MessageTextColor { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string itemIcon = null)
        {
            Text = text;
            Action = action;
            ItemIcon = itemIcon;
        }

        public string Text { get; }
        public Action Action { get; }
        public string ItemIcon { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public bool UseBottomSheet { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetUseBottomSheet(bool useBottomSheet)
        {
            UseBottomSheet = useBottomSheet;
            return this;
        }

        public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null)
        {
            Cancel = new ActionSheetOption(text ?? "Cancel", action, icon);
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action, icon));
            return this;
        }
    }

    class DeviceUserDialogs : IUserDialogs
    {
        public void Toast(string message) => DeviceScreen.Toast(message);

        /// <summary>
        /// Only the message reaches the device screen here: Duration, BackgroundColor and
        /// MessageTextColor are ignored, unlike Acr.UserDialogs, whose toast uses them.
        /// </summary>
        public void Toast(ToastConfig config) => DeviceScreen.Toast(config.Message);

        public Task AlertAsync(string message, string title = null)
        {
            var answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = new DeviceDialog { Title = title, Message = message, Answered = _ => answered.TrySetResult(true) };
            dialog.Buttons.Add("Ok");
            DeviceScreen.Show(dialog);
            return answered.Task;
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            var options = new List<ActionSheetOption>(config.Options);
            if (config.Cancel != null)
            {
                options.Add(config.Cancel);
            }

            var dialog = new DeviceDialog
            {
                Title = config.Title,
                Answered = answer => options.Find(o => o.Text == answer)?.Action?.Invoke(),
            };
            // Each option's text becomes a button. In this stub, ItemIcon and UseBottomSheet are
            // ignored, while Acr.UserDialogs shows icons and can show the sheet from the bottom.
            options.ForEach(o => dialog.Buttons.Add(o.Text));
            DeviceScreen.Show(dialog);
        }
    }
}
