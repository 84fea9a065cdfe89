/*
 * Tests the Find My Cow feature at two levels. Unit tests build its view models against the shared
 * database and the fake API. A `DispatchProxy` stands in for the app's internal beep service and
 * counts every call made to it. Device tests drive a phone session through text commands and check
 * the screen text that comes back. The ping and locate tests register the counter before they
 * create view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using DynamicData;
using Splat;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>Counts the beeps of the Find My Cow beep service (an interface the app keeps internal).</summary>
    public class BeepCounter : DispatchProxy
    {
        /// <summary>
        /// Raised with `Interlocked` because the proxy can be called from any thread. Tests read it
        /// after the calls they expect.
        /// </summary>
        public int Beeps;

        /// <summary>
        /// The beep interface is internal, so it is looked up by name in the app assembly.
        /// `DispatchProxy.Create` is then called by reflection, because the interface cannot be
        /// named as a generic argument here. The proxy is registered as a Splat constant under that
        /// interface type.
        /// </summary>
        public static BeepCounter Register()
        {
            var service = typeof(FindMyCowPingViewModel).Assembly.GetType("BradaRio.Services.IFmcBeepService");
            // `Single` selects the generic overload of `Create`. `MakeGenericMethod` fills in the
            // interface and this class, and `Invoke(null, null)` calls it as a static method with
            // no arguments.
            var proxy = typeof(DispatchProxy).GetMethods().Single(m => m.Name == nameof(DispatchProxy.Create) && m.IsGenericMethod)
                .MakeGenericMethod(service, typeof(BeepCounter)).Invoke(null, null);
            Locator.CurrentMutable.RegisterConstant(proxy, service);
            return (BeepCounter)proxy;
        }

        /// <summary>
        /// Every call on the interface counts as one beep, whatever the method or arguments, and
        /// returns null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Interlocked.Increment(ref Beeps);
            return null;
        }
    }

    /// <summary>
    /// The "Database" collection keeps these tests from running alongside other tests that use the
    /// same database.
    /// </summary>
    [Collection("Database")]
    public class FindMyCowTests
    {
        /// <summary>
        /// The fake API records its calls, so a test can read back what a command sent.
        /// </summary>
        private readonly FakeApi _api;

        public FindMyCowTests(AppFixture fixture)
        {
            _api = fixture.Factory.Api;
        }

        /// <summary>
        /// Returns the seven ring levels in order, Range1 to Range7, so a single `Equal` can
        /// compare them all.
        /// </summary>
        private static int[] Rings(FindMyCowPingViewModel model) => new[]
        {
            model.Range1ColorLevel, model.Range2ColorLevel, model.Range3ColorLevel, model.Range4ColorLevel,
            model.Range5ColorLevel, model.Range6ColorLevel, model.Range7ColorLevel,
        };

        /// <summary>
        /// The command starts `startHoursAgo` hours before now and lasts `minutes` minutes.
        /// `InsertOrReplace` means a rerun with the same id overwrites the row. For example,
        /// `Command(913, ..., 5, 60)` started 5 hours ago and ended 4 hours ago.
        /// </summary>
        private static FmcCommandDatabaseModel Command(int id, string mac, string reason, double startHoursAgo, int minutes)
        {
            var command = new FmcCommandDatabaseModel { CommandId = id, MacAddress = mac, Reason = reason, StartAt = DateTime.UtcNow.AddHours(-startHoursAgo), Duration = minutes };
            Database.Connection.InsertOrReplace(command);
            return command;
        }

        [Fact]
        public void PingsLightTheRingsTheirDistanceReachesTheNearestBeepsAndLogsFoundOnce()
        {
            // Registered before the view models exist, so they can resolve the counter.
            var beeps = BeepCounter.Register();
            // Default settings: the 10 dBm antenna, rings out to 1.25 m times 2.82 per ring.
            var settings = new FindMyCowSettings();
            // Only `near` carries a command (901), so only its find can log a Found action. `far`
            // has none.
            var near = new FindMyCowPingViewModel(settings, null) { IeeeAddress = "00158D0000000901", Command = Command(901, "00158D0000000901", "Vet check", 1, 60) };
            var far = new FindMyCowPingViewModel(settings, null) { IeeeAddress = "00158D0000000902" };

            near.AddPing(200, 0); // about 0.5 m
            far.AddPing(120, 0); // about 12 m
            // `near` is updated twice, yet the test expects one beep and a single Found log, so a
            // second update of a found cow adds neither.
            near.UpdateColors(1);
            near.UpdateColors(2);
            far.UpdateColors(1);

            // The near cow lights all seven rings at level 3. The far cow lights only the outer
            // four.
            Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 3 }, Rings(near));
            Assert.Equal(new[] { 0, 0, 0, 3, 3, 3, 3 }, Rings(far));
            // A weak but present ping still counts as in range.
            Assert.Null(far.OutOfRangeSince);
            Assert.Equal(1, beeps.Beeps);
            Assert.Single(Database.Connection.Table<FmcCommandActionLogModel>().Where(log => log.CommandId == 901 && log.Action == FmcCommandActions.Found).ToList());
            Assert.NotNull(near.Found);
        }

        [Fact]
        public async Task NewCommandsNeedAnAnimalAReasonAndOneToTwelveHoursAndGoOutInMinutes()
        {
            // Moving to the next page stays disabled until at least one animal has been added.
            var model = new FindMyCowNewCommandsViewModel();
            Assert.False(((ICommand)model.GoToNextPageCommand).CanExecute(null));
            await model.AddAnimalCommand.Execute(new AnimalModel { Id = 7, AnimalNr = 107, DeviceId = "00158D0000000107" });
            Assert.True(((ICommand)model.GoToNextPageCommand).CanExecute(null));

            // A new reason has 3 to 25 characters.
            foreach (var (reason, valid) in new[] { ("ab", false), ("abc", true), (new string('x', 25), true), (new string('x', 26), false), ("   ", false) })
            {
                // "ab" fails and "abc" passes, 25 characters pass and 26 fail, and three spaces
                // fail even though they are long enough.
                model.NewReason = reason;
                Assert.Equal(valid, ((ICommand)model.SaveNewReasonCommand).CanExecute(null));
            }

            model.SelectedReason = new FmcReasonDto { Id = 1, Reason = "Vet check" };
            // Both boundaries, 1 and 12, are accepted, and 0 and 13 are refused.
            foreach (var (hours, valid) in new[] { (0, false), (1, true), (12, true), (13, false) })
            {
                model.DurationInHours = hours;
                Assert.Equal(valid, ((ICommand)model.SendCommandsCommand).CanExecute(null));
            }
            // A reason made only of whitespace blocks sending, even with a valid duration.
            model.SelectedReason = new FmcReasonDto { Id = 2, Reason = " " };
            Assert.False(((ICommand)model.SendCommandsCommand).CanExecute(null));

            model.SelectedReason = new FmcReasonDto { Id = 1, Reason = "Vet check" };
            model.DurationInHours = 3;
            // Three hours go out as 180 minutes, as the assertion below checks.
            await model.SendCommandsCommand.Execute();
            // The last recorded `PostNewFindMyCowCommands` call is used. Its first argument is the
            // list of new commands.
            var sent = (IList<FmcNewCommandModel>)_api.Calls.Last(call => call.Method == "PostNewFindMyCowCommands").Args[0];
            Assert.Equal(("00158D0000000107", 180, "Vet check"), (sent.Single().MacAddress, sent.Single().Duration, sent.Single().Reason));
        }

        [Fact]
        public async Task TheLocateListShowsEachSensorsLatestLiveCommandAndFiltersByReason()
        {
            BeepCounter.Register();
            // Commands 910 and 911 share one sensor, and the list must show 911, the later start.
            // Command 912 started 4 hours ago and runs 8 hours. Command 913 ended 4 hours ago and
            // must not appear.
            Command(910, "00158D0000000911", "Old reason", 2, 600);
            Command(911, "00158D0000000911", "Vet check", 1, 180);
            Command(912, "00158D0000000912", "Hoof trimming", 4, 480);
            Command(913, "00158D0000000913", "Expired", 5, 60);
            // Fetched so the `finally` block can wait for the periodic call to go idle.
            var sync = Locator.Current.GetService<PeriodicWebserviceCall>();
            var model = new FindMyCowLocateViewModel();
            try
            {
                // Polls every 100 ms, up to 100 times (about 10 s), until at least two rows
                // arrive.
                for (int i = 0; i < 100 && model.SortedPingingSensorsList.Count < 2; i++)
                {
                    await Task.Delay(100);
                }
                // Rows are filtered by prefix because other tests may leave sensors in the shared
                // database.
                var shown = model.SortedPingingSensorsList.Where(s => s.IeeeAddress.StartsWith("00158D000000091")).ToList();
                Assert.Equal(new[] { ("00158D0000000911", "Vet check"), ("00158D0000000912", "Hoof trimming") },
                    shown.Select(s => (s.IeeeAddress, s.Command.Reason)).OrderBy(s => s.IeeeAddress));

                // Only the reasons picked in the filter are listed.
                model.SelectedReasonsSourceList.Add("Hoof trimming");
                // The filtered list is checked straight after the add, with no wait.
                Assert.Equal(new[] { "00158D0000000912" }, model.SortedPingingSensorsList.Select(s => s.IeeeAddress));

                // A sensor whose command is gone leaves the list and no longer follows the device cache.
                Database.Connection.InsertOrReplace(new DeviceModel { MacAddress = "00158D0000000912" });
                model.AnimalDataCache.Refresh();
                var dropped = shown.Single(s => s.IeeeAddress == "00158D0000000912");
                var device = dropped.Device;
                Assert.NotNull(device);
                // Once its command is deleted and reloaded, 912 disappears. The "Hoof trimming"
                // filter then leaves the list empty.
                Database.Connection.Delete<FmcCommandDatabaseModel>(912);
                await model.ReloadCommandsCommand.Execute();
                Assert.Empty(model.SortedPingingSensorsList);
                model.AnimalDataCache.Refresh();
                // After a later cache refresh, the dropped row still holds the same `Device`
                // object.
                Assert.Same(device, dropped.Device);
            }
            finally
            {
                // Disposed in `finally`. The test then waits for the first `IsExecuting` value of
                // false, so no sync is still running when the next test in the collection starts.
                model.Dispose();
                await sync.IsExecuting.Where(executing => !executing).FirstAsync();
            }
        }
    }

    /// <summary>Find My Cow on the device (its locator plugged into the phone's USB) against the API stand-in.</summary>
    [Collection("Device")]
    public class FindMyCowDeviceTests : IClassFixture<SessionFixture>
    {
        /// <summary>
        /// Seven ring colours joined by " | ", from red on the outside to green inside, in the form
        /// the screens print them.
        /// </summary>
        const string AllRings = "#FFFF0000 | #FFFF7F00 | #FFFF7F00 | #FFFFFF00 | #FFFFFF00 | #FF00FF00 | #FF00FF00";
        readonly SessionFixture _fixture;

        public FindMyCowDeviceTests(SessionFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The device belongs to the class fixture, so all tests in this class share one phone
        /// session.
        /// </summary>
        Device Device => _fixture.Device;

        /// <summary>The Find My Cow screen of Greenfield Dairy (signed in as the farmer), from wherever the phone is;
        /// unplugged, the locator is pulled out before the screen opens, so no connection to it is still being made.</summary>
        string Locate(bool unplugged = false)
        {
            // With `unplugged`, the detach is sent before the menu opens. The screen is then
            // expected to ask for the locator instead of listing commands.
            Device.Greenfield();
            if (unplugged)
            {
                Device.Send("usb detach");
            }
            Device.Do("menu", "Find My Cow");
            return Device.Do("tap Find My Cow", unplugged ? "Please connect your locator" : "Hoof trimming");
        }

        /// <summary>The Find My Cow screen with the locator plugged in (again), allowed and connected.</summary>
        string Connected()
        {
            // Starts unplugged, then attaches the locator and accepts the access prompt. The
            // result is the screen showing Reload.
            Locate(true);
            Device.Do("usb attach", "Allow BradaRio to access Locator?");
            return Device.Do("answer OK", "Reload", "Please connect your locator");
        }

        [Fact]
        public void TheLocatorGetsTheShippedFirmwareAndItsPingsLightTheRings()
        {
            Connected();
            // A ping for sensor 103 must light all seven rings on its row.
            Assert.Contains("103  | Vet check | " + AllRings, Device.Do("ping 00158D0000000103 200 2", "103  | Vet check | #"));
            // The locator ran 2.0 on hardware 9.30; the app brought it to the 2.1 it ships.
            var settings = Device.Do("tap Settings", "9.30");
            // The firmware version and the hardware version appear on consecutive lines.
            Assert.Contains("2.1\n9.30", settings);
            Assert.Contains("[ ] Visually stable sort", settings);
            // The example: seven rings, red outside to green inside; Green widens them all, Sensitivity the step between them.
            const string Example = "Example\ncircle r=91 #FFFF0000\ncircle r=84 #FFFF7F00\ncircle r=76 #FFFF7F00\ncircle r=69 #FFFFFF00\ncircle r=62 #FFFFFF00\ncircle r=55 #FF00FF00\ncircle r=47 #FF00FF00\n";
            // At defaults the seven radii fall from 91 to 47, each roughly 7 smaller than the
            // last.
            Assert.Contains(Example, settings);
            // Raising Green from the defaults moves the outer two radii from 91 and 84 to 123 and
            // 116.
            Assert.Contains("circle r=123 #FFFF0000\ncircle r=116 #FFFF7F00", Device.Do("type fragment_fmc_settings_seek_green 100", "seek_green: 99"));
            // Raising Sensitivity moves the outer two radii to 150 and 139.
            Assert.Contains("circle r=150 #FFFF0000\ncircle r=139 #FFFF7F00", Device.Do("type fragment_fmc_settings_seek_sensitivity 900", "seek_sensitivity: 899"));
            // Defaults brings back the exact example drawing from the start of the test.
            Assert.Contains(Example, Device.Do("tap Defaults", "seek_sensitivity: 409"));
            Device.Do("back", "Hoof trimming");
            // Detaching with the screen open brings the connect prompt back.
            Assert.Contains("Please connect your locator", Device.Do("usb detach", "Please connect your locator"));
        }

        [Fact]
        public void DoneMovesACowWithItsSignalToTheDoneListAndUndoBringsItBack()
        {
            Connected();
            Device.Do("ping 00158D0000000106 160 2", "106  | Hoof trimming | #");
            Device.Do("longpress 106", "Done");
            // After Done, "Hoof trimming" is gone from the main list.
            Assert.DoesNotContain("Hoof trimming", Device.Do("answer Done", "Vet check", "Hoof trimming"));
            var done = Device.Do("tap Done", "Done at");
            Assert.Contains("106  | Hoof trimming | Done at ", done);
            // The row on the Done list still carries the cow's ring colours from its last ping.
            Assert.Contains("| #FFFF0000 | #FFFF7F00 | #FFFF7F00 | #FFFFFF00 | #FFFFFF00 | #FF00FF00\n", done);
            Device.Do("longpress 106", "Undo");
            Device.Do("answer Undo", "Long press animals");
            // After Undo and going back, cow 106 is listed again under its reason.
            Assert.Contains("106  | Hoof trimming", Device.Do("back", "Hoof trimming"));
        }

        [Fact]
        public void TheConnectScreenAsksForUsbAccessAndSaysWhenItIsRefused()
        {
            Locate(true);
            // With no locator attached, the connect screen opens first. The later attach offers
            // Continue.
            Device.Do("tap Please connect your locator", "(Please connect your locator)");
            Device.Do("usb attach", "(Continue)");
            Device.Do("tap Continue", "Allow BradaRio to access Locator?");
            Device.Do("answer Cancel", "(Continue)");
            // Cancelling the access prompt shows a toast and leaves Continue available to retry.
            Assert.Contains("Toast: Find My Cow requires USB access", Device.Since);
            Device.Do("tap Continue", "Allow BradaRio to access Locator?");
            Assert.Contains("Find My Cow ==", Device.Do("answer OK", "Reload", "Please connect your locator"));
        }

        [Fact]
        public void NewCommandsAreSentForTheChosenCowsAndListed()
        {
            Locate();
            // The prompt shows while no cow is chosen and goes once one is.
            Assert.Contains("clearViewInput\nSelect cows to add\n", Device.Do("tap Select cows to add", "Next cow"));
            Device.Do("type text 108", "108 (Dry pen)");
            Assert.DoesNotContain("Select cows to add", Device.Do("tap 108 (Dry pen)", "locateListDelete"));
            Device.Do("tap Next cow", "Duration in hours (1 - 12)");
            // Back from the send page, the selection page searches and goes on again.
            Device.Do("back", "locateListDelete");
            Device.Do("type text 107", "107 (Dry pen)");
            // Once picked, 107 appears with its device address, alongside 108 from before.
            Device.Do("tap 107 (Dry pen)", "00158D0000000107 | ");
            Device.Do("tap Next cow", "Duration in hours (1 - 12)");
            Device.Do("type text 2", "text: 2");
            Device.Do("tap v Vet check", "Pregnancy check");
            Device.Do("answer Pregnancy check", "v Pregnancy check");
            // Both cows are listed with the newly chosen reason after Send.
            Assert.Contains("107  | Pregnancy check", Device.Do("tap Send", "108  | Pregnancy check"));
            Assert.Contains("Toast: All commands were sent successfully", Device.Since);
        }

        [Fact]
        public void CowDetailsFromTheListShowTheCowsSignal()
        {
            Connected();
            Device.Do("tap 103  | Vet check", "FMC:");
            var screen = Device.Do("ping 00158D0000000103 200 2", "FMC:\n#");
            // The detail screen's header names cow 103.
            Assert.Contains("== [1] <- Up 103 ==", screen);
            // In the detail view the rings appear one colour per line instead of joined by " | ".
            Assert.Contains("FMC:\n" + AllRings.Replace(" | ", "\n"), screen);
            Device.Do("back", "Hoof trimming");
        }
    }
}
