// The user's touches and the device's events, one command a line, passed to what the screen shows.
using System;
using System.Linq;
using System.Text.Json;
using AndroidHost.Device;
using Xamarin.Forms;

namespace AndroidHost
{
    static class Touches
    {
        /// <summary>Runs the command on the screen the user sees; false for quit.</summary>
        public static bool Run(string line, Screen screen)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                case "pick":
                    Touch(screen, rest, t => t.Tap);
                    break;
                case "longpress":
                    Touch(screen, rest, t => t.LongPress);
                    break;
                case "pull":
                    Touch(screen, rest, t => t.Pull);
                    break;
                case "type":
                    Type(screen, rest);
                    break;
                case "back":
                    UiThread.Post(() =>
                    {
                        if (DeviceScreen.Dialogs.LastOrDefault() is DeviceDialog dialog)
                        {
                            DeviceScreen.Answer(dialog, null);
                        }
                        else
                        {
                            ActivityThread.Back();
                        }
                    });
                    break;
                case "menu":
                    UiThread.Post(() =>
                    {
                        var root = ActivityThread.Current?.Window.DecorView;
                        var page = root?.ChildCount == 1 ? Screen.FormsPage(root.GetChildAt(0)) : null;
                        if (page != null && Screen.Chain(page).OfType<FlyoutPage>().FirstOrDefault() is FlyoutPage flyout)
                        {
                            flyout.IsPresented = true;
                        }
                    });
                    break;
                case "answer":
                    var top = DeviceScreen.Dialogs.LastOrDefault();
                    string button = top?.Buttons.FirstOrDefault(b => Same(b, rest)) ?? top?.Buttons.FirstOrDefault(b => Has(b, rest));
                    if (button == null)
                    {
                        Say(top == null ? "No dialog is open." : $"The dialog has no answer \"{rest}\".");
                    }
                    else
                    {
                        UiThread.Post(() => DeviceScreen.Answer(top, button));
                    }
                    break;
                case "push":
                    Push(rest);
                    break;
                case "usb":
                    DeviceScreen.Log("usb", $"{rest}: no USB device is at hand on this phone");
                    break;
                case "scan":
                    DeviceScreen.Log("camera", $"\"{rest}\" held before the camera");
                    break;
                case "quit":
                    return false;
                default:
                    Say("Commands: tap|pick|longpress|pull <n|text>, type <n|placeholder> <text>, back, menu, answer <text>, "
                        + "wait <seconds>, push <json>, usb attach|detach, scan <text>, quit");
                    break;
            }
            return true;
        }

        static void Say(string text) => Phone.Out.WriteLine("! " + text);

        static string Plain(string name) => name.Trim('(', ')', '*', ' ');

        static bool Same(string name, string text) => string.Equals(Plain(name), text.Trim(), StringComparison.OrdinalIgnoreCase);

        static bool Has(string name, string text) => name.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The touchable numbered n, else the first whose name is the text, else the first holding it.</summary>
        static Touchable Find(Screen screen, string what, Func<Touchable, Delegate> action)
        {
            if (int.TryParse(what, out int n))
            {
                return n >= 1 && n <= screen.Touchables.Count && action(screen.Touchables[n - 1]) != null ? screen.Touchables[n - 1] : null;
            }
            var able = screen.Touchables.Where(t => action(t) != null).ToList();
            return what.Length == 0 ? null : able.FirstOrDefault(t => Same(t.Name, what)) ?? able.FirstOrDefault(t => Has(t.Name, what));
        }

        static void Touch(Screen screen, string what, Func<Touchable, Action> action)
        {
            var found = Find(screen, what, action);
            if (found == null)
            {
                Say($"Nothing to touch that way: \"{what}\".");
                return;
            }
            UiThread.Post(action(found));
        }

        /// <summary>type n text, or type placeholder text (the longest placeholder that matches).</summary>
        static void Type(Screen screen, string rest)
        {
            for (int end = rest.LastIndexOf(' '); end > 0; end = rest.LastIndexOf(' ', end - 1))
            {
                var found = Find(screen, rest.Substring(0, end), t => t.Type);
                if (found != null)
                {
                    string text = rest.Substring(end + 1);
                    UiThread.Post(() => found.Type(text));
                    return;
                }
            }
            Say($"Nothing to type into: \"{rest}\".");
        }

        /// <summary>A Firebase data message: {"data": {...}} or the data's fields alone.</summary>
        static void Push(string json)
        {
            var root = JsonDocument.Parse(json).RootElement;
            var data = root.TryGetProperty("data", out var inner) ? inner : root;
            Device.Push.Deliver(data.EnumerateObject().ToDictionary(f => f.Name, f => f.Value.ToString()),
                root.TryGetProperty("from", out var from) ? from.GetString() : "sender");
        }
    }
}
