/*
 * Drives a phone signed in as the farmer through text commands and checks the home page's alert
 * and cow lists against the seeded herd. `Rows` and `Touch` read the screen text: `Rows` collects
 * the animal numbers and `Touch` finds the number of a touchable element. `Api` sends HTTP
 * requests straight to the API with the farmer's token, changing server data behind the phone's
 * back. The class fixture shares one session across the tests, and the constructor runs
 * `Greenfield` before each test. Tests that change the sort order, filter, settings or alerts
 * therefore change them back before they end.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>The farmer's phone on the home page of Greenfield Dairy, against the API stand-in.</summary>
    [Collection("Device")]
    public class HomeListsTests : IClassFixture<SessionFixture>
    {
        /// <summary>
        /// Shared by every test in this class, so the phone's state carries from one test to the
        /// next.
        /// </summary>
        readonly SessionFixture _fixture;

        public HomeListsTests(SessionFixture fixture)
        {
            _fixture = fixture;
            // Runs before every test, so each test starts from the page this call leaves the phone
            // on.
            Device.Greenfield();
        }

        Device Device => _fixture.Device;

        /// <summary>
        /// Passes the list's title followed by a newline and the opening bracket of its count, the
        /// same form the assertions use, such as "Heat alerts\n(3)\n".
        /// </summary>
        string Tab(string list) => Device.Do("tap " + list, list + "\n(");

        /// <summary>The animal numbers of the list's rows, top down.</summary>
        static string[] Rows(string screen) =>
            Regex.Matches(screen, @"^\[\d+\] (\d+) \|", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The number on the screen of what the pattern's "(n)" stands for.</summary>
        static string Touch(string screen, string pattern) => Regex.Match(screen, pattern.Replace("(n)", @"\[(\d+)\]")).Groups[1].Value;

        /// <summary>The API as the farmer's token and company reach it, past the phone.</summary>
        string Api(HttpMethod method, string path, string json = null)
        {
            // Builds the claims part of the bearer token from the email as base64 with its `=`
            // padding trimmed. The token sent is "x.", these claims, and a final empty part after
            // the dot.
            var claims = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"emails\":[\"farmer@bradario.test\"]}")).TrimEnd('=');
            var request = new HttpRequestMessage(method, _fixture.ApiUrl + path);
            request.Headers.Add("Authorization", $"Bearer x.{claims}.");
            // The company identifier chooses which company's data the request reads or changes.
            request.Headers.Add("X-COMPANY-IDENTIFIER", "NL-1001");
            request.Headers.Add("Api-Version", "1");
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            // A client per call, disposed on return. `EnsureSuccessStatusCode` throws on any
            // non-success status, so a server change that is refused fails the test.
            using var http = new HttpClient();
            var response = http.Send(request).EnsureSuccessStatusCode();
            // Blocks on the body so that callers can stay synchronous.
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Opens the More menu and confirms "Reload all data". `shows` is the text the caller
        /// expects once the data has loaded.
        /// </summary>
        string ReloadAllData(string shows)
        {
            Device.Do("tap More", "Reload all data");
            return Device.Do("answer Reload all data", shows, "Loading data");
        }

        [Fact]
        public void ListsShowTheSeedsHerdWithCountsInTheirTitles()
        {
            // Expected counts per tab for the seeded herd. Every tab title must appear with its
            // count on the line below it.
            var counts = new[]
            {
                ("Heat alerts", 3), ("Health alerts", 5), ("Transition alerts", 2), ("Group alerts", 2), ("Not synchronized", 2),
                ("All cows", 24), ("Fresh cows", 3), ("Open cows", 6), ("Open young stock", 2), ("Close-up", 2), ("Milking cows", 17),
                ("Dry cows", 3), ("Young stock", 4), ("Not linked", 2), ("Removed alerts", 3),
            };
            // Each tab is opened in turn, and its title line and count must appear on the same
            // screen.
            foreach (var (list, count) in counts)
            {
                Assert.Contains($"{list}\n({count})\n", Tab(list));
            }

            // The rows are listed top down in the default order.
            Assert.Equal(new[] { "117", "111", "103" }, Rows(Tab("Heat alerts")));
            Assert.Equal(new[] { "101", "102" }, Rows(Tab("Transition alerts")));
            Assert.Equal(new[] { "115", "116" }, Rows(Tab("Not synchronized")));
            Assert.Equal(new[] { "112", "114" }, Rows(Tab("Not linked")));
            // Group alerts show pens rather than animal rows, so the test checks the pen's row
            // text.
            Assert.Contains("Pen 1 high yield | Number of animals | 13 |", Tab("Group alerts"));

            var removed = Tab("Removed alerts");
            Assert.Equal(new[] { "122", "124", "121" }, Rows(removed));
            Assert.Contains("121 | Removed | Not valid | Checked, not in heat |", removed);

            // Finds the number of the pull-to-refresh element, pulls it, and checks that
            // refreshing keeps the same rows in the same order.
            var pulled = Device.Do("pull " + Touch(removed, @"(n) \(pull to refresh\)"), "Removed alerts\n(", "(refreshing...)");
            Assert.Equal(Rows(removed), Rows(pulled));
        }

        [Fact]
        public void AWorkerSeesOnlyTheListsItsPermissionsAllowAndNoSnooze()
        {
            // A second phone with its own temporary directory against the same API. It is signed
            // in as the worker and disposed when the test ends.
            using var worker = new Device(Directory.CreateTempSubdirectory("bradario-worker").FullName, _fixture.ApiUrl);
            worker.WaitFor("POST_NOTIFICATIONS");
            worker.Do("answer Allow", "== Login ==");
            worker.SignIn("worker@bradario.test");
            var home = worker.Do("tap Greenfield Dairy", "Heat alerts\n(3)\n");

            // Strips the "[n] " markers from the Tabs line so only the names remain. For example,
            // "Tabs: [1] *Heat alerts*  [2] All cows" becomes "Tabs: *Heat alerts*  All cows".
            var tabs = Regex.Replace(home.Split('\n').First(l => l.StartsWith("Tabs:")), @"\[\d+\] ", "");
            // Unlike the farmer's tabs, the worker's lack Health, Transition and Group alerts and
            // Not synchronized.
            Assert.Equal("Tabs: *Heat alerts*  All cows  Fresh cows  Open cows  Open young stock  Close-up  Milking cows  Dry cows  Young stock  Not linked  Removed alerts", tabs);
            Assert.Equal(new[] { "117", "111", "103" }, Rows(home));
            // No snooze icon on any row, so the worker cannot remove alerts.
            Assert.DoesNotContain("snooze.png", home);
        }

        [Fact]
        public void SortByReordersTheListsAndCancelLeavesThem()
        {
            Assert.Equal(new[] { "117", "111", "103" }, Rows(Tab("Heat alerts")));
            // While names are hidden, the sort sheet offers Animal number but not Name. Cancel
            // keeps the order 117, 111, 103.
            var sheet = Device.Do("tap Sort by", "Cancel");
            Assert.Contains("Animal number", sheet);
            Assert.DoesNotContain("] Name ", sheet);
            Assert.Equal(new[] { "117", "111", "103" }, Rows(Device.Do("answer Cancel", "Heat alerts\n(")));

            Device.Do("tap Sort by", "Cancel");
            // Choosing Animal number sorts ascending, and the choice also applies to the Health
            // alerts tab.
            Assert.Equal(new[] { "103", "111", "117" }, Rows(Device.Do("answer Animal number", "Heat alerts\n(")));
            Assert.Equal(new[] { "102", "104", "118", "119", "120" }, Rows(Tab("Health alerts")));

            // Names shown: "Name" is offered.
            Device.Do("menu", "Settings");
            // Turns "Show animal name" on so that Name is offered in the sheet. "Last alert date"
            // is then chosen, and the names are switched off again so later tests see the default
            // setting.
            var settings = Device.Do("tap Settings", "Show animal name");
            Device.Do("tap " + Touch(settings, @"Show animal name \| (n)"), "[on]");
            Device.Do("back", "== Greenfield Dairy ==");
            Assert.Contains("] Name ", Device.Do("tap Sort by", "Cancel"));
            Device.Do("answer Last alert date", "Health alerts\n(");
            Device.Do("menu", "Settings");
            settings = Device.Do("tap Settings", "Show animal name");
            Device.Do("tap " + Touch(settings, @"Show animal name \| (n)"), "[off]");
            Device.Do("back", "== Greenfield Dairy ==");

            // After sorting by last alert date, the order 119, 118, 104, 120, 102 differs from the
            // ascending order seen before.
            Assert.Equal(new[] { "119", "118", "104", "120", "102" }, Rows(Tab("Health alerts")));
        }

        [Fact]
        public void ReloadAllDataBringsWhatChangedOnTheServer()
        {
            // Deletes the alert through the API directly. The phone still shows 3 heat alerts
            // until its data is reloaded.
            Api(HttpMethod.Post, "/private/actionAlerts", "[{\"AlertId\":1031,\"AlertType\":\"Heat\",\"Action\":\"Delete\",\"SnoozeEnd\":\"9999-12-31T23:59:59.9999999\"}]");
            Assert.Contains("Heat alerts\n(3)\n", Tab("Heat alerts"));

            // After the reload, 103 has left Heat alerts and is listed under Removed alerts with
            // an unknown validity.
            var reloaded = ReloadAllData("Heat alerts\n(2)\n");
            Assert.Contains("Heat alerts\n(2)\n", reloaded);
            Assert.Equal(new[] { "117", "111" }, Rows(reloaded));
            Assert.Contains("103 | Removed | Valid: Unknown |", Tab("Removed alerts"));

            // Reactivates the alert on the server. After the next reload, 103 is gone from Removed
            // alerts and that tab is back to its seeded count of 3.
            Api(HttpMethod.Post, "/private/actionAlerts", "[{\"AlertId\":1031,\"AlertType\":\"Heat\",\"Action\":\"Reactivate\"}]");
            Assert.DoesNotContain("103 |", ReloadAllData("Removed alerts\n(3)\n"));
        }

        [Fact]
        public void GroupFilterSavesOnlyAChangeAndAsksBeforeLeavingIt()
        {
            Tab("Heat alerts");
            var groups = Device.Do("tap Physical Groups", "Heifers");
            // OK starts disabled, so nothing is saved until a group is switched.
            Assert.Contains("(OK) (disabled)", groups);
            var heifers = Touch(groups, @"Heifers \| (n)");

            Assert.Contains("] (OK)", Device.Do("tap " + heifers, "Heifers | [" + heifers + "] [off]"));
            // Leaving with an unsaved change asks first. Answering No discards the change and
            // keeps 3 heat alerts.
            Device.Do("back", "Do you want to save the changes?");
            Assert.Contains("Heat alerts\n(3)\n", Device.Do("answer No", "Heat alerts\n("));

            Device.Do("tap Physical Groups", "Heifers");
            Device.Do("tap " + heifers, "] (OK)");
            // Saving with Heifers off filters every list: heat alerts drop to 117 and 103, and
            // Young stock drops to 0.
            var filtered = Device.Do("tap OK", "Heat alerts\n(2)\n");
            Assert.Equal(new[] { "117", "103" }, Rows(filtered));
            Assert.Contains("Young stock\n(0)\n", Tab("Young stock"));

            groups = Device.Do("tap Physical Groups", "Heifers");
            // Tapping All switches every group back on, including Heifers, and saving restores
            // Young stock to 4.
            Device.Do("tap " + Touch(groups, @"All\n(n)"), "Heifers | [" + heifers + "] [on]");
            Device.Do("tap OK", "== Greenfield Dairy ==");
            Assert.Contains("Young stock\n(4)\n", Device.WaitFor("Young stock\n(4)\n"));
        }

        [Fact]
        public void SearchByAnimalNumberFindsTheCowAndOpensIt()
        {
            Device.Do("tap Search by animal number", "Search by animal number:");
            // Typing 12 lists every number that contains 12: 112 and 120 through 124.
            var found = Device.Do("type Search by animal number 12", "Search by animal number: 12", "101 |");
            Assert.Equal(new[] { "112", "120", "121", "122", "123", "124" }, Rows(found));

            found = Device.Do("type Search by animal number 117", "117 |", "112 |");
            Assert.Equal(new[] { "117" }, Rows(found));
            // Taps the touchable marked "(tap)" on 117's row, which opens that cow's detail page.
            var cow = Device.Do("tap " + Touch(found, @"117 \|[^\n]*(n) \(tap\)"), "Registration number");
            Assert.Contains("== 117 ==", cow);
            Assert.Contains("Registration number | NL 1001 0117", cow);
            Device.Do("back", "Search by animal number:");
        }

        [Fact]
        public void AGroupAlertOpensItsGroupsNutritionCharts()
        {
            var alerts = Tab("Group alerts");
            // The lazy match takes the first touchable on the "Pen 2 fresh cows" row.
            var chart = Device.Do("tap " + Touch(alerts, @"Pen 2 fresh cows \|[^\n]*?(n)"), "== Pen 2 fresh cows (4) ==");
            Assert.Contains("*Day*  [3] Hour", chart);
            Assert.Contains("LineSeries Rumination", chart);
        }

        [Fact]
        public void AnAlertIsSnoozedRemovedAndReactivated()
        {
            var heat = Tab("Heat alerts");
            // The snooze icon on 117's row opens the page for removing the alert.
            Device.Do("tap " + Touch(heat, @"117 \|[^\n]*(n) Image snooze\.png"), "== Remove alert ==");
            var page = Device.Do("tap Snooze", "Snooze duration");
            // The hours field starts at 12. Its touchable number is reused for every value typed
            // below.
            var hours = Touch(page, @"(n) text: 12");
            // 0 and 101 are outside 1 to 100, 2.5 is not whole and "abc" is not a number. Each one
            // shows the message and hides OK.
            foreach (var wrong in new[] { "0", "101", "2.5", "abc" })
            {
                page = Device.Do($"type {hours} {wrong}", "text: " + wrong);
                Assert.Contains("Enter a whole number of hours from 1 to 100", page);
                Assert.DoesNotContain("(OK)", page);
            }
            Assert.Contains("(OK)", Device.Do($"type {hours} 5", "(OK)"));
            Device.Do("type Remark Cow checked", "Remark: Cow checked");
            // Times taken before and after the tap bracket the moment the snooze starts, so the
            // end shown must match one of the two.
            var before = DateTime.Now.AddHours(5);
            Device.Do("tap OK", "The alert was removed");
            var after = DateTime.Now.AddHours(5);
            Assert.Equal(new[] { "111", "103" }, Rows(Device.Do("answer OK", "Heat alerts\n(2)\n")));

            var removed = Tab("Removed alerts");
            // Formats both candidates in the invariant culture, matching the way the Removed
            // alerts row shows the end, such as "05/Mar 02:30 PM".
            var end = new[] { before, after }.Select(t => t.ToString("dd/MMM hh:mm tt", CultureInfo.InvariantCulture));
            Assert.Contains(end, e => removed.Contains($"117 | Snoozed | {e} | Valid: Unknown | Cow checked |"));
            // Reads the server's alert actions directly to check that the snooze was sent and
            // stored as a "Snooze" action.
            var stored = JsonNode.Parse(Api(HttpMethod.Get, "/private/actionAlerts?page=1&pagesize=100"))["actionAlerts"].AsArray()
                .First(a => (long)a["alertId"] == 1171);
            Assert.Equal("Snooze", (string)stored["action"]);

            // Removed for good: a health alert, judged not valid.
            var health = Tab("Health alerts");
            Device.Do("tap " + Touch(health, @"119 \|[^\n]*(n) Image snooze\.png"), "== Remove alert ==");
            // Choosing "Not valid" removes the alert for good instead of snoozing it.
            Device.Do("tap Not valid", "(o) Not valid");
            Device.Do("tap OK", "The alert was removed");
            Assert.DoesNotContain("119 |", Device.Do("answer OK", "Health alerts\n(4)\n"));
            removed = Tab("Removed alerts");
            Assert.Contains("119 | Removed | Not valid |", removed);

            // Reactivates both alerts from the Removed alerts tab. Each reactivate page keeps what
            // was entered when the alert was removed.
            foreach (var cow in new[] { "117", "119" })
            {
                var page2 = Device.Do("tap " + Touch(Device.Screen, cow + @" \|[^\n]*(n) Image undo\.png"), "== Reactivate ==");
                Assert.Contains(cow == "117" ? "Remark: Cow checked" : "(o) Not valid", page2);
                Device.Do("tap OK", "The alert was reactivated");
                Assert.DoesNotContain(cow + " |", Device.Do("answer OK", "Removed alerts\n(", cow + " |"));
            }
            // All counts are back to their seeded values, which leaves the shared session as the
            // later tests expect.
            Assert.Contains("Removed alerts\n(3)\n", Device.Screen);
            Assert.Contains("Heat alerts\n(3)\n", Tab("Heat alerts"));
            Assert.Contains("Health alerts\n(5)\n", Tab("Health alerts"));
        }
    }
}
