/*
 * Drives the phone process from the shared session fixture to check how pushed alert messages are
 * notified and opened, and what the first full sync stored. Every test calls Closed first because
 * the device and its sign-in carry over between tests. Push then builds the message the device is
 * told to receive.
 */
using System;
using System.IO;
using System.Linq;
using BradaRio.Models;
using SQLite;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>
    /// Same collection as the session tests, so xUnit never runs the two classes at once.
    /// </summary>
    [Collection("Device")]
    public class PushNotificationTests : IClassFixture<SessionFixture>
    {
        readonly SessionFixture _fixture;

        public PushNotificationTests(SessionFixture fixture)
        {
            _fixture = fixture;
        }

        Device Device => _fixture.Device;

        /// <summary>Signed in to Greenfield Dairy (its full sync done), then the app closed: the phone at its home screen.</summary>
        void Closed()
        {
            // Only the first test finds the login page; later ones are already signed in and just
            // go back.
            if (Device.Screen.Contains("== Login =="))
            {
                Device.SignIn("farmer@bradario.test");
                // The shown heat count marks the company page as loaded before it is left.
                Device.Do("tap Greenfield Dairy", "Heat alerts\n(3)\n");
            }
            while (!Device.Screen.Contains("(home screen)"))
            {
                // An empty expected text always matches, so each back only waits for the screen to
                // hold still.
                Device.Do("back", "");
            }
        }

        /// <summary>A Firebase data message with the alert sections given as (key, count, expires in hours).</summary>
        string Push(params (string Key, int Count, int Hours)[] sections)
        {
            // Each section becomes "key":{"Count":n,"ExpiresAfter":time}, the time being now plus
            // the hours in round-trip format, so ("heatAlerts", 4, -1) gives a section that
            // expired an hour ago.
            var parts = sections.Select(s => $"\"{s.Key}\":{{\"Count\":{s.Count},\"ExpiresAfter\":\"{DateTime.UtcNow.AddHours(s.Hours):o}\"}}");
            return "push {\"type\":\"compositeAlertV3\"," + string.Join(",", parts) + "}";
        }

        [Fact]
        public void AnAlertMessageNotifiesOnlyInTheBackgroundAndATapOpensItsList()
        {
            Closed();
            // The heat section has already expired, so the text mentions only the group and
            // transition counts.
            var screen = Device.Do(Push(("heatAlerts", 4, -1), ("groupAlerts", 2, 1), ("transitionAlerts", 1, 1)), "Notification");
            Assert.Contains("New alerts in BradaRio: There are multiple group alerts\nThere is 1 transition alert (Group alerts)", screen);
            Assert.DoesNotContain("heat", screen);

            screen = Device.Do("tap New alerts in BradaRio", "*Group alerts*");
            Assert.Contains("== Greenfield Dairy ==", screen);
            Assert.DoesNotContain("Notification", screen);

            // In the foreground the list is refreshed and nothing is notified.
            Device.Do(Push(("heatAlerts", 1, 1)), "*Group alerts*");
            // Going back to the home screen shows that the foreground push left no notification
            // behind.
            Assert.DoesNotContain("Notification", Device.Do("back", "(home screen)"));
        }

        [Fact]
        public void ASystemAlertOpensTheSystemStatus()
        {
            Closed();
            Device.Do(Push(("healthAlerts", 1, 1), ("systemAlerts", 3, 1)), "Goto system alerts");
            Assert.Contains("== Devices (", Device.Do("tap Goto system alerts", "== Devices ("));
        }

        [Fact]
        public void TheFullSyncStoresEveryPartOfTheCompanysData()
        {
            Closed();
            // Opened read-only on the device's data folder after Closed has made sure the full
            // sync ran.
            using var db = new SQLiteConnection(Path.Combine(_fixture.Data, "BradaRio.db3"), SQLiteOpenFlags.ReadOnly);

            Assert.Equal(new long[] { 1, 2, 3, 4, 901, 902, 903, 904, 905, 906, 907 }, db.Table<GroupModel>().ToList().Select(g => g.Id).OrderBy(id => id));
            Assert.Equal(new[] { "Dry pen", "Heifers", "Pen 1 high yield", "Pen 2 fresh cows" }, db.Table<PhysicalGroupModel>().ToList().Select(g => g.Name).OrderBy(n => n));
            Assert.Equal(26, db.Table<Setting>().Count());
            Assert.Equal(24, db.Table<Setting>().First(x => x.Type == "ExpirationPeriod").Value);
            Assert.Equal(new[] { 101, 102, 124 }, db.Table<TransitionAlertModel>().ToList().Select(a => a.AnimalId).OrderBy(id => id));
            Assert.Equal(2, db.Table<GroupAlertModel>().Count());
            Assert.Equal(3, db.Table<ActionAlertModel>().Count());
            var devices = db.Table<DeviceModel>().ToList().Select(d => d.MacAddress).ToList();
            Assert.Contains("00158D00000B0002", devices);
            Assert.DoesNotContain("00158D00000F0009", devices);
            Assert.DoesNotContain("00158D00000A0101", devices);
            Assert.Equal(new[] { "Hoof trimming", "Vet check" }, db.Table<FmcCommandDatabaseModel>().ToList().Select(c => c.Reason).OrderBy(r => r));
        }
    }
}
