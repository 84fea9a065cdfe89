// The user's touches and the device's events, one command a line, passed to what the screen shows.
using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using AndroidHost.Device;
using Xamarin.Forms;

namespace AndroidHost
{
    static class Touches
    {
        /// <summary>Runs the command on the screen the user sees; false for quit.</summary>
        public static bool Run(string line)
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                case "pick":
                    Touch(rest, t => t.Tap);
                    break;
                case "longpress":
                    Touch(rest, t => t.LongPress);
                    break;
                case "pull":
                    Touch(rest, t => t.Pull);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "back":
                    UiThread.Post(() =>
                    {
                        // The key goes to what is on top: a dialog, an open drawer (the flyout), then the activity.
                        if (DeviceScreen.Dialogs.LastOrDefault() is DeviceDialog dialog)
                        {
                            DeviceScreen.Answer(dialog, null);
                        }
                        else if (Flyout() is FlyoutPage flyout && flyout.IsPresented)
                        {
                            flyout.IsPresented = false;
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
                        if (Flyout() is FlyoutPage flyout)
                        {
                            flyout.IsPresented = true;
                        }
                    });
                    break;
                case "answer":
                    Act(rest, "No dialog has the answer", _ =>
                    {
                        var top = DeviceScreen.Dialogs.LastOrDefault();
                        string button = top?.Buttons.FirstOrDefault(b => Same(b, rest)) ?? top?.Buttons.FirstOrDefault(b => Has(b, rest));
                        return button == null ? null : () => DeviceScreen.Answer(top, button);
                    });
                    break;
                case "push":
                    Push(rest);
                    break;
                case "usb" when rest == "attach":
                    Locator.Stick.Attach();
                    break;
                case "usb" when rest == "detach":
                    Locator.Stick.Detach();
                    break;
                case "ping":
                    Ping(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "scan":
                    DeviceScreen.Log("camera", $"\"{rest}\" held before the camera");
                    break;
                case "quit":
                    return false;
                default:
                    Say("Commands: tap|pick|longpress|pull <n|text>, type <n|placeholder> <text>, back, menu, answer <text>, "
                        + "wait <seconds>, push <json>, usb attach|detach, ping <sensor mac> <lqi> [seconds], scan <text>, quit");
                    break;
            }
            return true;
        }

        /// <summary>The flyout page on the screen, if any.</summary>
        static FlyoutPage Flyout()
        {
            var root = ActivityThread.Current?.Window.DecorView;
            var page = root?.ChildCount == 1 ? Screen.FormsPage(root.GetChildAt(0)) : null;
            return page == null ? null : Screen.Chain(page).OfType<FlyoutPage>().FirstOrDefault();
        }

        static void Say(string text) => Phone.Out.WriteLine("! " + text);

        static string Plain(string name) => name.Trim('(', ')', '*', ' ');

        static bool Same(string name, string text) => string.Equals(Plain(name), text.Trim(), StringComparison.OrdinalIgnoreCase);

        static bool Has(string name, string text) => name.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The touchable numbered n, else the first whose name is the text, else the first holding it.
        /// A text in quotes is a text even when it is a number.</summary>
        static Touchable Find(Screen screen, string what, Func<Touchable, Delegate> action)
        {
            if (int.TryParse(what, out int n) && n >= 1 && n <= screen.Touchables.Count)
            {
                return action(screen.Touchables[n - 1]) != null ? screen.Touchables[n - 1] : null;
            }
            what = what.Length > 1 && what[0] == '"' && what[what.Length - 1] == '"' ? what.Substring(1, what.Length - 2) : what;
            var able = screen.Touchables.Where(t => action(t) != null).ToList();
            return what.Length == 0 ? null : able.FirstOrDefault(t => Same(t.Name, what)) ?? able.FirstOrDefault(t => Has(t.Name, what));
        }

        /// <summary>Runs on the UI thread what the lookup finds on the screen. A text not shown yet is waited for
        /// (up to 20 s: the app may still be bringing it up); a number names what the screen shows now.</summary>
        static void Act(string what, string missing, Func<Screen, Action> find)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            var screen = Phone.Shown;
            Action action;
            while ((action = find(screen)) == null && !int.TryParse(what, out _) && DateTime.UtcNow < end)
            {
                Thread.Sleep(200);
                screen = Phone.Print(false);
            }
            if (action == null)
            {
                Say($"{missing} \"{what}\".");
                return;
            }
            UiThread.Post(action);
        }

        static void Touch(string what, Func<Touchable, Action> action) =>
            Act(what, "Nothing to touch that way:", screen => Find(screen, what, action) is Touchable found ? action(found) : null);

        /// <summary>type n text, or type placeholder text (the longest placeholder that matches); "" clears the field.</summary>
        static void Type(string rest) => Act(rest, "Nothing to type into:", screen =>
        {
            for (int end = rest.LastIndexOf(' '); end > 0; end = rest.LastIndexOf(' ', end - 1))
            {
                if (Find(screen, rest.Substring(0, end), t => t.Type) is Touchable found)
                {
                    string text = rest.Substring(end + 1) is var typed && typed == "\"\"" ? "" : typed;
                    return () => found.Type(text);
                }
            }
            return null;
        });

        /// <summary>The locator hears the sensor's ping (0..255; higher is nearer), or its pings three times a second for the seconds.</summary>
        static void Ping(string[] args)
        {
            if (args.Length < 2 || !ulong.TryParse(args[0], System.Globalization.NumberStyles.HexNumber, null, out ulong mac) || !byte.TryParse(args[1], out byte lqi))
            {
                Say("ping <sensor mac> <lqi 0..255> [seconds]");
                return;
            }
            var end = DateTime.UtcNow.AddSeconds(args.Length > 2 ? double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : 0);
            if (!Locator.Stick.Ping(mac, lqi))
            {
                Say("The locator is not receiving.");
                return;
            }
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (DateTime.UtcNow < end)
                {
                    await System.Threading.Tasks.Task.Delay(333);
                    Locator.Stick.Ping(mac, lqi);
                }
            });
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
