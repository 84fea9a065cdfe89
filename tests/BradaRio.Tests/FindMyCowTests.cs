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
        public int Beeps;

        public static BeepCounter Register()
        {
            var service = typeof(FindMyCowPingViewModel).Assembly.GetType("BradaRio.Services.IFmcBeepService");
            var proxy = typeof(DispatchProxy).GetMethods().Single(m => m.Name == nameof(DispatchProxy.Create) && m.IsGenericMethod)
                .MakeGenericMethod(service, typeof(BeepCounter)).Invoke(null, null);
            Locator.CurrentMutable.RegisterConstant(proxy, service);
            return (BeepCounter)proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Interlocked.Increment(ref Beeps);
            return null;
        }
    }

    [Collection("Database")]
    public class FindMyCowTests
    {
        private readonly FakeApi _api;

        public FindMyCowTests(AppFixture fixture)
        {
            _api = fixture.Factory.Api;
        }

        private static int[] Rings(FindMyCowPingViewModel model) => new[]
        {
            model.Range1ColorLevel, model.Range2ColorLevel, model.Range3ColorLevel, model.Range4ColorLevel,
            model.Range5ColorLevel, model.Range6ColorLevel, model.Range7ColorLevel,
        };

        private static FmcCommandDatabaseModel Command(int id, string mac, string reason, double startHoursAgo, int minutes)
        {
            var command = new FmcCommandDatabaseModel { CommandId = id, MacAddress = mac, Reason = reason, StartAt = DateTime.UtcNow.AddHours(-startHoursAgo), Duration = minutes };
            Database.Connection.InsertOrReplace(command);
            return command;
        }

        [Fact]
        public void PingsLightTheRingsTheirDistanceReachesTheNearestBeepsAndLogsFoundOnce()
        {
            var beeps = BeepCounter.Register();
            // Default settings: the 10 dBm antenna, rings out to 1.25 m times 2.82 per ring.
            var settings = new FindMyCowSettings();
            var near = new FindMyCowPingViewModel(settings, null) { IeeeAddress = "00158D0000000901", Command = Command(901, "00158D0000000901", "Vet check", 1, 60) };
            var far = new FindMyCowPingViewModel(settings, null) { IeeeAddress = "00158D0000000902" };

            near.AddPing(200, 0); // about 0.5 m
            far.AddPing(120, 0); // about 12 m
            near.UpdateColors(1);
            near.UpdateColors(2);
            far.UpdateColors(1);

            Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 3 }, Rings(near));
            Assert.Equal(new[] { 0, 0, 0, 3, 3, 3, 3 }, Rings(far));
            Assert.Null(far.OutOfRangeSince);
            Assert.Equal(1, beeps.Beeps);
            Assert.Single(Database.Connection.Table<FmcCommandActionLogModel>().Where(log => log.CommandId == 901 && log.Action == FmcCommandActions.Found).ToList());
            Assert.NotNull(near.Found);
        }

        [Fact]
        public async Task NewCommandsNeedAnAnimalAReasonAndOneToTwelveHoursAndGoOutInMinutes()
        {
            var model = new FindMyCowNewCommandsViewModel();
            Assert.False(((ICommand)model.GoToNextPageCommand).CanExecute(null));
            await model.AddAnimalCommand.Execute(new AnimalModel { Id = 7, AnimalNr = 107, DeviceId = "00158D0000000107" });
            Assert.True(((ICommand)model.GoToNextPageCommand).CanExecute(null));

            // A new reason has 3 to 25 characters.
            foreach (var (reason, valid) in new[] { ("ab", false), ("abc", true), (new string('x', 25), true), (new string('x', 26), false), ("   ", false) })
            {
                model.NewReason = reason;
                Assert.Equal(valid, ((ICommand)model.SaveNewReasonCommand).CanExecute(null));
            }

            model.SelectedReason = new FmcReasonDto { Id = 1, Reason = "Vet check" };
            foreach (var (hours, valid) in new[] { (0, false), (1, true), (12, true), (13, false) })
            {
                model.DurationInHours = hours;
                Assert.Equal(valid, ((ICommand)model.SendCommandsCommand).CanExecute(null));
            }
            model.SelectedReason = new FmcReasonDto { Id = 2, Reason = " " };
            Assert.False(((ICommand)model.SendCommandsCommand).CanExecute(null));

            model.SelectedReason = new FmcReasonDto { Id = 1, Reason = "Vet check" };
            model.DurationInHours = 3;
            await model.SendCommandsCommand.Execute();
            var sent = (IList<FmcNewCommandModel>)_api.Calls.Last(call => call.Method == "PostNewFindMyCowCommands").Args[0];
            Assert.Equal(("00158D0000000107", 180, "Vet check"), (sent.Single().MacAddress, sent.Single().Duration, sent.Single().Reason));
        }

        [Fact]
        public async Task TheLocateListShowsEachSensorsLatestLiveCommandDoneMovesItWithItsSignalAndUndoBringsItBack()
        {
            BeepCounter.Register();
            Command(910, "00158D0000000911", "Old reason", 2, 600);
            Command(911, "00158D0000000911", "Vet check", 1, 180);
            Command(912, "00158D0000000912", "Hoof trimming", 4, 480);
            Command(913, "00158D0000000913", "Expired", 5, 60);
            var sync = Locator.Current.GetService<PeriodicWebserviceCall>();
            var model = new FindMyCowLocateViewModel();
            try
            {
                for (int i = 0; i < 100 && model.SortedPingingSensorsList.Count < 2; i++)
                {
                    await Task.Delay(100);
                }
                var shown = model.SortedPingingSensorsList.Where(s => s.IeeeAddress.StartsWith("00158D000000091")).ToList();
                Assert.Equal(new[] { ("00158D0000000911", "Vet check"), ("00158D0000000912", "Hoof trimming") },
                    shown.Select(s => (s.IeeeAddress, s.Command.Reason)).OrderBy(s => s.IeeeAddress));

                var cow = shown.Single(s => s.IeeeAddress == "00158D0000000911");
                model.AddPing(cow.IeeeAddress, 120, 0);
                cow.UpdateColors(1);
                await model.DoneCommand.Execute(cow);
                Assert.True(cow.Done);
                Assert.Equal(4, cow.DoneLevel);
                Assert.Contains(cow, model.SortedDoneSensorsList);
                Assert.DoesNotContain(cow, model.SortedPingingSensorsList);

                await model.UndoneCommand.Execute(cow);
                Assert.False(cow.Done);
                Assert.Contains(cow, model.SortedPingingSensorsList);

                // Only the reasons picked in the filter are listed.
                model.SelectedReasonsSourceList.Add("Hoof trimming");
                Assert.Equal(new[] { "00158D0000000912" }, model.SortedPingingSensorsList.Select(s => s.IeeeAddress));
            }
            finally
            {
                model.Dispose();
                await sync.IsExecuting.Where(executing => !executing).FirstAsync();
            }
        }
    }
}
