/*
 * Starts the API server in separate processes, each with its own port, seed and maintenance flag,
 * and drives one phone through the app's menu pages against them. `ApiProcess` picks a free port,
 * optionally writes an edited copy of the seed, starts the server and collects its output as a
 * log. `MenuFixture` keeps one phone and one default server for the whole class. Its `Home` starts
 * the phone anew whenever a test asks for a different server. Tests that change settings set them
 * back before they end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>The API stand-in in a process of its own, so that each can have its own seed and settings.</summary>
    public sealed class ApiProcess : IDisposable
    {
        readonly Process _process;
        readonly StringBuilder _log = new StringBuilder();

        public ApiProcess(Action<JsonNode> seed = null, bool maintenance = false)
        {
            // Port 0 lets the operating system pick a free port. The listener is stopped at once
            // so that the server process can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/bradario.api";
            // Runs the server's assembly from the test output directory, with its standard output
            // redirected into the log.
            var start = new ProcessStartInfo("dotnet", "BradaRioApi.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
            start.Environment["BRADARIO_API_PORT"] = port.ToString();
            start.Environment["BRADARIO_API_MAINTENANCE"] = maintenance ? "1" : "0";
            if (seed != null)
            {
                // Reads the shared seed, lets the caller edit it, and passes the edited copy to
                // the server through a temporary file named in `BRADARIO_API_SEED`.
                var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
                seed(json);
                start.Environment["BRADARIO_API_SEED"] = Path.GetTempFileName();
                File.WriteAllText(start.Environment["BRADARIO_API_SEED"], json.ToJsonString());
            }
            _process = Process.Start(start);
            // Output lines arrive on another thread, so appends and reads of the log take the same
            // lock.
            _process.OutputDataReceived += (_, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            // Waits up to 300 × 50 ms, or 15 seconds, for "listening" in the log. It continues
            // without failing if that word never appears.
            for (int i = 0; i < 300 && !Log.Contains("listening"); i++)
            {
                Thread.Sleep(50);
            }
        }

        public string Url { get; }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        /// <summary>
        /// `Kill(true)` also ends any processes the server started.
        /// </summary>
        public void Dispose() => _process.Kill(true);
    }

    /// <summary>The API stand-in and a device signed in as the farmer, on Greenfield Dairy's home page.</summary>
    public sealed class MenuFixture : IDisposable
    {
        /// <summary>
        /// `Home` reuses this directory when it starts the phone anew, so the new phone finds the
        /// data the previous one left there.
        /// </summary>
        public readonly string Data = Directory.CreateTempSubdirectory("bradario-menu").FullName;
        public readonly ApiProcess Api = new ApiProcess();
        public Device Device;
        /// <summary>
        /// The server the current phone was started against. `Home` compares it with the requested
        /// server to decide whether to start the phone anew.
        /// </summary>
        public ApiProcess Using;

        public MenuFixture()
        {
            Device = new Device(Data, Api.Url);
            Using = Api;
            // The notification permission prompt is answered once, when the fixture is created.
            Device.WaitFor("POST_NOTIFICATIONS");
            Device.Do("answer Allow", "== Login ==");
        }

        /// <summary>The device (started anew against the given API if another one) on the home page.</summary>
        public string Home(ApiProcess api = null)
        {
            // Without an argument, `Home` goes back to the fixture's own server. So after a test
            // that used a temporary server, the next call starts the phone anew against this one.
            api ??= Api;
            if (api != Using)
            {
                Device.Dispose();
                Device = new Device(Data, api.Url);
                Using = api;
                Device.WaitFor("==");
            }
            Device.Greenfield();
            return Device.WaitFor("Heat alerts\n(");
        }

        public string Menu(string item, string shows)
        {
            // Opens the menu, whose entries include Logout, and then taps the requested item.
            Device.Do("menu", "Logout");
            return Device.Do("tap " + item, shows);
        }

        public void Dispose()
        {
            Device.Dispose();
            Api.Dispose();
        }
    }

    public class MenuTests : IClassFixture<MenuFixture>
    {
        readonly MenuFixture _fixture;

        public MenuTests(MenuFixture fixture)
        {
            _fixture = fixture;
        }

        Device Device => _fixture.Device;

        /// <summary>The number the screen gives the touchable right after the text.</summary>
        static string After(string screen, string text) => Regex.Match(screen, Regex.Escape(text) + @"\D*?\[(\d+)\]").Groups[1].Value;

        /// <summary>The number of the touchable whose text starts with the text.</summary>
        static string Touch(string screen, string text) => Regex.Match(screen, @"\[(\d+)\] " + Regex.Escape(text)).Groups[1].Value;

        [Fact]
        public void SettingsShowTheSessionAndManagementSettingsAndKeepTheSwitches()
        {
            // The seed's management values appear rather than the defaults.
            _fixture.Home();
            var settings = _fixture.Menu("Settings", "Management settings");
            Assert.Contains("BradaRio server | " + _fixture.Api.Url, settings);
            Assert.Contains("Logged in as | farmer@bradario.test", settings);
            // Seed values, not the defaults (-1 shows as Off).
            Assert.Contains("Target eating around calving (minutes) | 4.5", settings);
            Assert.Contains("Suspend heat intake alerts (days) | 0", settings);
            Assert.Matches(@"Show animal name \| \[\d+\] \[off\]", settings);
            Assert.Contains("Unit: °C", settings);

            // Switches names on and the unit to °F, then leaves and reopens Settings to check that
            // both choices were kept.
            Device.Do("tap " + After(settings, "Show animal name"), "[on]\nActivity");
            Device.Do("tap " + Touch(settings, "v Temperature Unit"), "+-- Temperature Unit");
            Device.Do("answer °F", "Unit: °F");
            Device.Do("back", "Heat alerts");
            settings = _fixture.Menu("Settings", "Management settings");
            Assert.Contains("Unit: °F", settings);
            Assert.Matches(@"Show animal name \| \[\d+\] \[on\]", settings);

            // Sets both back to the values the other tests expect.
            Device.Do("tap " + After(settings, "Show animal name"), "[off]\nActivity");
            Device.Do("tap " + Touch(settings, "v Temperature Unit"), "+-- Temperature Unit");
            Device.Do("answer °C", "Unit: °C");
            Device.Do("back", "Heat alerts");
        }

        [Fact]
        public void NotificationTimeWindowMustHoldTheTransitionAlertHourAndIsSavedOnLeaving()
        {
            _fixture.Home();
            _fixture.Menu("Settings", "Management settings");
            var page = Device.Do("tap OPEN NOTIFICATION SETTINGS", "Hour: ");
            // The transition alert hour currently set, as shown by "Hour: hh:00".
            int hour = int.Parse(Regex.Match(page, @"Hour: (\d\d):00").Groups[1].Value);
            page = Device.Do("tap " + After(page, "Select period"), "Start time");

            // A window that starts after the transition alert hour is refused and rolled back.
            Device.Do("tap " + Touch(page, "v Start time"), "+-- Start time");
            // Starting the window one hour after the alert hour is refused. For hour 7 the start
            // tried is 08:00, and after OK the start is back at 00:00.
            var refused = Device.Do($"answer {(hour + 1) % 24:00}:00", "must include the transition alert notification hour");
            Assert.Contains($"({hour}:00)", refused);
            Assert.Contains("Start time: 00:00", Device.Do("answer OK", "Start time: 00:00"));

            // A window around it narrows the hours to pick from.
            int start = Math.Max(hour - 1, 0), end = Math.Min(hour + 2, 23);
            Device.Do("tap " + Touch(page, "v Start time"), "+-- Start time");
            Device.Do($"answer {start:00}:00", $"Start time: {start:00}:00");
            Device.Do("tap " + Touch(page, "v : 23:59"), "+-- ");
            page = Device.Do($"answer {end:00}:59", $": {end:00}:59");
            var hours = Device.Do("tap " + Touch(page, "v Hour"), "+-- Hour");
            // Reads only the options after the Hour picker's header. They must be exactly the
            // hours from start to end, such as 6, 7, 8 and 9.
            var options = Regex.Matches(hours.Substring(hours.IndexOf("+-- Hour", StringComparison.Ordinal)), @"\[\d+\] (\d\d):00").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Equal(Enumerable.Range(start, end - start + 1), options);
            Device.Do($"answer {end:00}:00", $"Hour: {end:00}:00");

            Device.Do("back", "Management settings");
            // Leaving the page saves the settings, which shows in the server log as a PUT answered
            // with 204.
            Assert.Matches("PUT /bradario.api/private/notificationsettings/\\S+ -> 204", _fixture.Api.Log);
            page = Device.Do("tap OPEN NOTIFICATION SETTINGS", $"Hour: {end:00}:00");
            Assert.Contains($"Start time: {start:00}:00", page);
            Assert.Contains($": {end:00}:59", page);
            // Switches the time window off again.
            page = Device.Do("tap " + After(page, "Select period"), "Select period", "Start time");

            // With the window off any hour is taken; switching the window on again is then refused and switched back off.
            Device.Do("tap " + Touch(page, "v Hour"), "+-- Hour");
            // With the window off, an hour just after the former window is accepted.
            page = Device.Do($"answer {(end + 1) % 24:00}:00", $"Hour: {(end + 1) % 24:00}:00");
            // Switching the window back on would exclude the chosen hour, so it is refused. After
            // OK, the page shows no start time because the window stays off.
            Device.Do("tap " + After(page, "Select period"), "must include the transition alert notification hour");
            Assert.DoesNotContain("Start time", Device.Do("answer OK", "Hour: ", "must include"));
            Device.Do("back", "Management settings");
        }

        [Fact]
        public void AboutShowsVersionAccountAndModulesAndHelpOpensTheBrowser()
        {
            _fixture.Home();
            var about = _fixture.Menu("About", "Icons8.com");
            Assert.Contains($"text: V{Utilities.AppVersionUtil.AppVersion}", about);
            Assert.Contains("text: NL-1001", about);
            Assert.Contains("Find My Cow [on]", about);
            // The link opens in the browser, and Back returns to the About page.
            Assert.Contains("https://icons8.com/", Device.Do("tap Icons8.com", "+-- Browser"));
            Device.Do("answer Back", "Icons8.com");
            // The help link carries the English language code.
            Assert.Contains("?language=en_US", _fixture.Menu("Need help?", "+-- Browser"));
            Device.Do("answer Back", "Logout");
        }

        [Fact]
        public void EndOfLifeNearbyShowsOnceADayAndCanBeClosed()
        {
            // A server whose seed marks the end of life as nearby. `Home` starts the phone anew
            // against it.
            using var api = new ApiProcess(seed => seed["endOfLife"]["nearby"] = true);
            _fixture.Home(api);
            Device.Do("tap More", "Reload all data");
            // The notice appears after a reload. Back does not close it, and Download opens the
            // store link.
            var page = Device.Do("answer Reload all data", "(CANCEL)");
            Assert.Contains("This app will be replaced by the new BradaRio app.", page);
            Assert.DoesNotContain("Get the new BradaRio app", page);
            Assert.Contains("(CANCEL)", Device.Do("back", "(CANCEL)"));
            Assert.Contains("https://store.example/bradario-preview-android", Device.Do("tap DOWNLOAD", "+-- Browser"));
            Device.Do("answer Back", "(CANCEL)");
            Device.Do("tap CANCEL", "Heat alerts");

            // A second reload on the same day shows no notice.
            Device.Do("tap More", "Reload all data");
            Device.Do("answer Reload all data", "Loading data");
            Assert.DoesNotContain("(CANCEL)", Device.WaitFor("Heat alerts", "Loading data"));
        }

        [Fact]
        public void ServersInMaintenanceShowTheMaintenancePageAndBar()
        {
            // A server started in maintenance mode.
            using var api = new ApiProcess(maintenance: true);
            _fixture.Home(api);
            Device.Do("tap More", "Reload all data");
            // The phone shows the maintenance page and not the connection error.
            var page = Device.Do("answer Reload all data", "BradaRio is in maintenance");
            Assert.Contains("== Maintenance ==", page);
            Assert.DoesNotContain("Please check your internet connection", page);
            // After going back, the bar on the home page leads to the maintenance page again.
            Assert.Contains("(MAINTENANCE)", Device.Do("back", "Heat alerts"));
            Assert.Contains("BradaRio is in maintenance", Device.Do("tap MAINTENANCE", "== Maintenance =="));
        }

        [Fact]
        public void RefusedSignInOnAnApiCallGoesToTheLoginPage()
        {
            // A seed without the farmer's account, so the server refuses the farmer's token.
            using var api = new ApiProcess(seed =>
            {
                var accounts = seed["accounts"].AsArray();
                accounts.Remove(accounts.First(a => (string)a["email"] == "farmer@bradario.test"));
            });
            var home = _fixture.Home(api);
            // The first call the phone makes with the refused token sends it to the login page.
            Assert.Contains("(LOGIN)", Device.Do("tap " + Touch(home, "(tap)"), "== Login =="));
        }

        [Fact]
        public void DemoShowsTheDemoCompanyFromTheDemoFiles()
        {
            // A first-time user (a fresh install) fills in the form for the user's details first; a later demo skips it.
            using (var fresh = new Device(Directory.CreateTempSubdirectory("bradario-demo").FullName, _fixture.Api.Url))
            {
                fresh.WaitFor("POST_NOTIFICATIONS");
                fresh.Do("answer Allow", "== Login ==");
                Assert.Contains("https://go.demo-access.example/DemoAppAccessEN", fresh.Do("tap DEMO", "(Submit)"));
                // The name and email are sent without waiting for a screen. The company field is
                // checked on the next step.
                fresh.Send("type Name Anna");
                fresh.Send("type E-mail anna@farm.test");
                fresh.Do("type Company Boer Dairy", "Company: Boer Dairy");
                fresh.Do("tap Submit", "(SKIP)");
                fresh.Do("tap SKIP", "== Demo ==");
                fresh.Do("menu", "Logout");
                fresh.Do("tap Logout", "Are you sure you want to log out?");
                fresh.Do("answer Yes", "== Login ==");
                Assert.Contains("(SKIP)", fresh.Do("tap DEMO", "(SKIP)"));
            }
            _fixture.Home();
            _fixture.Menu("Logout", "Are you sure you want to log out?");
            Device.Do("answer Yes", "== Login ==");
            // Once signed in for real, the demo skips the form for the user's details.
            Device.Do("tap DEMO", "(SKIP)");
            Device.Do("tap SKIP", "== Demo ==");
            // The demo company has 2 heat alerts, 7 cows and 1 close-up cow.
            var home = Device.WaitFor("Heat alerts\n(2)");
            Assert.Contains("Heat alerts\n(2)\n", home);
            // Cow 3's heat alert tile opens her activity chart, drawn from the demo files.
            var tile = Regex.Match(home, @"\] 3 \|[^\n]*?\[(\d+)\]").Groups[1].Value;
            // The chart may have 15 or 16 points.
            Assert.Matches(@"LineSeries Heat state: 1[56] points", Device.Do("tap " + tile, "LineSeries Heat state"));
            Device.Do("back", "== Demo ==");
            Assert.Contains("All cows\n(7)\n", Device.Do("tap All cows", "All cows\n("));
            Assert.Contains("Close-up\n(1)\n", Device.Do("tap Close-up", "Close-up\n("));

            Device.Do("menu", "Logout");
            // The demo's menu has no Settings entry.
            Assert.DoesNotContain("Settings", Device.Screen);
            var contact = Device.Do("tap Contact us", "== Contact us ==");
            Assert.Contains("+-- Phone", Device.Do("tap " + After(contact, "Call us"), "+-- Phone"));
            Device.Do("answer Back", "== Contact us ==");
            // Logs out so the shared phone is left on the login page.
            _fixture.Menu("Logout", "Are you sure you want to log out?");
            Device.Do("answer Yes", "== Login ==");
        }
    }
}
