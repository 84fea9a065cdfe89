/*
 * UI tests that drive the app through a text device shared by every test of the class: each Do
 * call sends a command paired with text the resulting screen is expected to show and gives back
 * that screen, whose tappable items appear as "[n] label". Home returns the phone to the farm's
 * home page, signing out and in only when the wanted account differs from the static _account, so
 * tests share login state. The helpers pull tap numbers, the backspace key and chart point counts
 * out of the screen text; expected values come from the server's seed data.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>
    /// Cow details and charts, linking and delinking, group nutrition, behaviour around an event and
    /// system status, through the device and the API stand-in (seed.json).
    /// </summary>
    [Collection("Device")]
    public class CowTests : IClassFixture<SessionFixture>
    {
        const string Farmer = "farmer@bradario.test";
        /// <summary>
        /// Static because xUnit makes a new instance of the class for each test; it remembers who
        /// is signed in from one test to the next.
        /// </summary>
        static string _account;
        /// <summary>
        /// Comes from the class fixture, so one device serves every test here.
        /// </summary>
        readonly Device _device;

        public CowTests(SessionFixture fixture)
        {
            _device = fixture.Device;
        }

        /// <summary>The numbers on the screen's line that starts with the text, in order.</summary>
        static int[] Numbers(string screen, string line) =>
            Regex.Matches(screen.Split('\n').First(l => Regex.IsMatch(l, @"^\[\d+\] " + Regex.Escape(line))), @"\[(\d+)\]")
                 .Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        /// <summary>The hexadecimal keyboard's backspace: the last key, a picture without text.</summary>
        static string Backspace(string screen) => "tap " + Regex.Matches(screen, @"\[(\d+)\] \(\)").Last().Groups[1].Value;

        /// <summary>
        /// Reads N from text such as "LineSeries Chewing: 27 points"; a missing series leaves the
        /// group empty and int.Parse throws.
        /// </summary>
        static int Points(string screen, string series) => int.Parse(Regex.Match(screen, Regex.Escape(series) + @": (\d+) points").Groups[1].Value);

        /// <summary>Greenfield Dairy's home page, signed in with the account, from wherever the phone is.</summary>
        string Home(string account = Farmer)
        {
            // At most six back presses, each waiting only for a "==" page title, until the farm's
            // page or the login page is showing.
            for (int i = 0; i < 6 && !_device.Screen.Contains("== Greenfield Dairy ==") && !_device.Screen.Contains("== Login =="); i++)
            {
                _device.Do("back", "==");
            }
            // Another account is signed in: sign out and confirm the dialog.
            if (_device.Screen.Contains("== Greenfield Dairy ==") && _account != account)
            {
                _device.Do("menu", "Logout");
                _device.Do("tap Logout", "Are you sure");
                _device.Do("answer Yes", "== Login ==");
            }
            if (_device.Screen.Contains("== Login =="))
            {
                _device.SignIn(account);
                // The farm's page counts as loaded once the Heat alerts tile shows its count of 3
                // from the seed data.
                _device.Do("tap Greenfield Dairy", "Heat alerts\n(3)\n");
                _account = account;
            }
            return _device.Screen;
        }

        /// <summary>Opens the menu, with the Input items unfolded when the item is one of them.</summary>
        void Menu(string item)
        {
            // The plain menu already lists the item unless it sits under Input; then Input is
            // tapped and the unfolded item awaited.
            if (!_device.Do("menu", "Logout").Contains(item))
            {
                _device.Do("tap Input", item);
            }
        }

        [Fact]
        public void CowDetailsFromTheListsWithChartsAndPreviousNext()
        {
            var list = Home();
            // Taps the last numbered item on the line starting with "117 |", which opens that
            // cow's details.
            var cow = _device.Do($"tap {Numbers(list, "117 |").Last()}", "Animal number | 117");
            Assert.Contains("== 117 ==", cow);
            Assert.Contains("Sensor ID | 00158D0000000117", cow);
            Assert.Contains("Last parent | Router: Router barn north", cow);
            Assert.Contains("[2] *Cow details*  [3] Activity  [4] Day  [5] Hour  [6] Temperature  [7] Transition period  [8] Nutrition  [9] Cow events", cow);
            // The first cow of the list: no previous one.
            Assert.Contains("Toolbar: Previous cow  [1] Next cow", cow);

            var activity = _device.Do("tap Activity", "LineSeries Rumination");
            Assert.InRange(Points(activity, "LineSeries Activity"), 181, 186);
            // Next cow keeps the selected tab, so Activity is still marked on cow 111.
            var next = _device.Do("tap Next cow", "== 111 ==");
            Assert.Contains("*Activity*", next);
            // The last cow of the list: no next one.
            Assert.Contains("Toolbar: [1] Previous cow  Next cow", _device.Do("tap Next cow", "== 103 =="));
            Assert.Contains("Calving |", _device.Do("tap Cow events", "Birth |"));

            // A heat alert tile opens the activity chart, a transition alert tile the transition period.
            list = Home();
            // Index 1 is the second tappable item on cow 111's row, the heat alert tile.
            Assert.Contains("*Activity*", _device.Do($"tap {Numbers(list, "111 |")[1]}", "== 111 =="));
            list = Home();
            list = _device.Do("tap Transition alerts", "101 |");
            // The second tappable item on cow 101's row is its transition alert tile.
            var transition = _device.Do($"tap {Numbers(list, "101 |")[1]}", "LineSeries Chewing:");
            Assert.Contains("*Transition period*", transition);
            Assert.Contains("Bottom axis: Days around Calving", transition);
            // Calved 5 days ago: the days from 21 before calving to today.
            Assert.Equal(27, Points(transition, "LineSeries Chewing"));
        }

        [Fact]
        public void ChartTabsFollowThePermissionsAndTemperatureFollowsTheUnitSetting()
        {
            var list = Home();
            _device.Do($"tap {Numbers(list, "117 |").Last()}", "Animal number | 117");
            Assert.Contains("Left axis:  0 .. 40", _device.Do("tap Temperature", "LineSeries Animal temperature"));

            Home();
            Menu("Settings");
            var settings = _device.Do("tap Settings", "Temperature Unit");
            // The second tappable item on the Temperature display line opens the unit choice,
            // answered with °F below.
            _device.Do($"tap {Numbers(settings, "Temperature display")[1]}", "°F");
            _device.Do("answer °F", "Temperature Unit: °F");
            list = Home();
            _device.Do($"tap {Numbers(list, "117 |").Last()}", "Animal number | 117");
            // The same scale converted: 0 °C is 32 °F and 40 °C is 104 °F.
            Assert.Contains("Left axis:  32 .. 104", _device.Do("tap Temperature", "LineSeries Animal temperature"));

            // The worker may see activity only.
            list = Home("worker@bradario.test");
            var cow = _device.Do($"tap {Numbers(list, "117 |").Last()}", "Animal number | 117");
            // The newline right after Cow events shows that no further tab follows.
            Assert.Contains("Tabs: [2] *Cow details*  [3] Activity  [4] Cow events\n", cow);
        }

        [Fact]
        public void LinkASensorToACow()
        {
            Home();
            Menu("Linking");
            var cows = _device.Do("tap Linking", "Linking cow (24)");
            // Backspace on an empty search changes nothing.
            Assert.Contains("Search by animal number: \n", _device.Do(Backspace(cows), "Linking cow (24)"));

            // Typing 1, 1, 6 narrows the 24 cows to cow 116, which already has a sensor, so the
            // warning is cancelled and no sensor list opens.
            _device.Send("tap (1)");
            _device.Send("tap (1)");
            _device.Do("tap (6)", "Linking cow (1)");
            _device.Do("tap 116", "already linked to a sensor");
            cows = _device.Do("answer Cancel", "Linking cow (1)");
            Assert.DoesNotContain("Linking sensor", cows);
            // Backspace leaves 11, matching ten cows, and typing 2 makes 112.
            cows = _device.Do(Backspace(cows), "Linking cow (10)");
            _device.Do("tap (2)", "Linking cow (1)");

            // A blank search lists every sensor that is not linked; one that has not communicated warns first.
            var sensors = _device.Do("tap 112", "00158D00000F0004");
            Assert.Contains("00158D00000F0004 | Image icon_failure.png", sensors);
            Assert.DoesNotContain("00158D0000000117", sensors);
            // Typing F000 and then 3 filters the sensors down to 00158D00000F0003, the one that
            // warns it has not communicated yet.
            foreach (var key in new[] { "F", "0", "0", "0" })
            {
                _device.Send($"tap ({key})");
            }
            _device.Do("tap (3)", "Linking sensor (1)");
            _device.Do("tap 00158D00000F0003", "has not communicated yet");
            Assert.Contains("Link cow 112:\n - sensor 00158D00000F0003 will be linked to this cow", _device.Do("answer OK", "will be linked"));
            _device.Do("tap OK", "Linking cow (");
            // The success toast is read from Since rather than from the current screen.
            Assert.Contains("Toast: Succeeded: Linking cow", _device.Since);

            _device.Send("tap (1)");
            _device.Send("tap (1)");
            // Searching 112 again shows the new sensor on the cow's row.
            Assert.Contains("112 | NL 1001 0112 | 00158D00000F0003", _device.Do("tap (2)", "Linking cow (1)"));
        }

        [Fact]
        public void DelinkASensor()
        {
            Home();
            Menu("Delinking");
            // The count in the Delinking header before the delink; it must be one lower at the
            // end.
            var linked = int.Parse(Regex.Match(_device.Do("tap Delinking", "101 |"), @"Delinking \((\d+)\)").Groups[1].Value);
            // Typing 1, 2, 1 filters the list to cow 121.
            _device.Send("tap (1)");
            _device.Send("tap (2)");
            _device.Do("tap (1)", "Delinking (1)");
            _device.Do("tap 121", "from sensor");
            Assert.Contains("Delink cow 121 from sensor 00158D0000000121", _device.Do("tap OK", "Succeeded"));
            Assert.Contains($"Delinking ({linked - 1})", _device.Do("answer OK", "101 |"));
        }

        [Fact]
        public void GroupNutritionByDayAndByHour()
        {
            Home();
            Menu("Nutrition");
            var groups = _device.Do("tap Nutrition", "Pen 2 fresh cows");
            // Biological groups first, then the farm's groups.
            Assert.Contains("[1] Dry\n[2] Lactating cows\n[3] Lactation 1\n", groups);
            Assert.Contains("[7] Young stock\n[8] Dry pen\n[9] Heifers\n[10] Pen 1 high yield\n", groups);

            // The page title carries the group's animal count, 13.
            var day = _device.Do("tap Pen 1 high yield", "== Pen 1 high yield (13) ==");
            Assert.Contains("Left axis: Average number of hours per activity", day);
            Assert.Equal(26, Points(day, "LineSeries Chewing"));
            var hour = _device.Do("tap Hour", "minutes per activity");
            Assert.InRange(Points(hour, "LineSeries Chewing"), 47, 49);
        }

        [Fact]
        public void BehaviourAroundDryOffAndCalving()
        {
            Home();
            Menu("Behaviours around event");
            var dryOff = _device.Do("tap Behaviours around event", "LineSeries Chewing");
            Assert.Contains("Bottom axis: Days around Dry off -22 .. 22", dryOff);
            Assert.Equal(43, Points(dryOff, "LineSeries Rumination"));
            _device.Do("tap Calving", "Days around Calving");
            _device.Do("tap Select period", "6 months ago");
            // After choosing a period six months back, the rumination series still has 43 points.
            Assert.Equal(43, Points(_device.Do("answer 6 months ago", "LineSeries Chewing"), "LineSeries Rumination"));
        }

        [Fact]
        public void SystemStatusShowsStaleSensorsRoutersAndFindsDevices()
        {
            Home();
            Menu("System status");
            var devices = _device.Do("tap System status", "== Devices (7) ==");
            // Sensors not synchronised for 24 hours, the longest silent first.
            Assert.True(devices.IndexOf("00158D0000000116") < devices.IndexOf("00158D00000F0003"));
            Assert.True(devices.IndexOf("00158D00000F0003") < devices.IndexOf("00158D0000000115"));
            Assert.DoesNotContain("00158D00000F0001", devices);

            // Tapping a router lists just its 3 devices; back returns to the full 7.
            var south = _device.Do("tap Router barn south", "== Devices (3) ==");
            Assert.Contains("Animal number: 115 | Parent: Router barn south", south);
            _device.Do("back", "== Devices (7) ==");
            _device.Do("tap Search devices", "Search device by serial number");
            Assert.Contains("Router barn north", _device.Do("type Search north", "== Devices (1) =="));
            // The search text 0f000 is lower case while serials such as 00158D00000F0003 show an
            // upper-case F; four devices are expected.
            _device.Do("type Search 0f000", "== Devices (4) ==");
            var sensor = _device.Do("type Search 0116", "== Devices (1) ==");
            // Index 0 is the number on the line starting with the sensor image, which opens the
            // linked cow 116.
            Assert.Contains("Animal number | 116", _device.Do($"tap {Numbers(sensor, "Image sensor.png")[0]}", "== 116 =="));
        }
    }
}
