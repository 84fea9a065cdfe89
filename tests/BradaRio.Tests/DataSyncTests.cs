/*
 * Exercises the app's data synchronisation against the fixture's scripted API: each test sets the
 * lists `_api` returns, runs one sync path and then reads the tables back through `Stored`. The
 * sync command, the alerts handler and the background trigger are resolved from Splat's `Locator`.
 * Tests in the `Database` collection share one database, so each test sets up the rows it asserts
 * on. Each test compares sorted ids, which makes the checks independent of row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Handlers;
using BradaRio.Models;
using BradaRio.Services;
using Splat;
using Xunit;

namespace BradaRio.Tests
{
    [Collection("Database")]
    public class DataSyncTests
    {
        private readonly FakeApi _api;
        /// <summary>
        /// Resolved when each test instance is built. xUnit creates a new instance per test, so the
        /// registration must already exist by then.
        /// </summary>
        private readonly PeriodicWebserviceCall _sync = Locator.Current.GetService<PeriodicWebserviceCall>();

        public DataSyncTests(AppFixture fixture)
        {
            _api = fixture.Factory.Api;
        }

        /// <summary>
        /// Two of these with the same `AnimalId` are what make the second full sync fail to store
        /// its alerts.
        /// </summary>
        private static AlertModel Alert(int animalId) => new AlertModel { AnimalId = animalId, HealthLevel = AlertLevel.Ill };

        /// <summary>
        /// Reads every row of table `T`, projects the id and sorts ascending, so rows stored as 2,
        /// 1 compare as [1, 2].
        /// </summary>
        private static List<long> Stored<T>(Func<T, long> id) where T : new() =>
            Database.Connection.Table<T>().ToList().Select(id).OrderBy(x => x).ToList();

        [Fact]
        public async Task AFailingPartLeavesTheDatabaseAsItWas()
        {
            // As MainActivity does: a failed sync shows its toast.
            Acr.UserDialogs.UserDialogs.Init(null);
            _api.PhysicalGroups = new List<PhysicalGroupModel> { new PhysicalGroupModel { Id = 1, Name = "A" }, new PhysicalGroupModel { Id = 2, Name = "B" } };
            _api.Alerts = new List<AlertModel> { Alert(1) };
            // The first sync succeeds and stores groups 1 and 2 and the alert for animal 1, which
            // is the state the later assertions expect to survive.
            Assert.True(await _sync.FullSyncCommand.Execute());

            // The physical groups are replaced before the alerts, whose two rows for one animal cannot both be stored.
            _api.PhysicalGroups = new List<PhysicalGroupModel> { new PhysicalGroupModel { Id = 3, Name = "C" } };
            _api.Alerts = new List<AlertModel> { Alert(2), Alert(2) };
            // Returns false because storing the two alerts for animal 2 fails after group 3 has
            // already been handled.
            Assert.False(await _sync.FullSyncCommand.Execute());

            // Group 3 is absent, so the group replacement done before the failing step did not
            // persist either.
            Assert.Equal(new long[] { 1, 2 }, Stored<PhysicalGroupModel>(g => g.Id));
            Assert.Equal(new long[] { 1 }, Stored<AlertModel>(a => a.AnimalId));
            // Not marked as synced, so the next sync fetches everything again.
            Assert.Null(await PeriodicWebserviceCall.ReadDateTimeFromStore("LastSync"));
        }

        [Fact]
        public async Task UpdatingAlertsFetchesTheirMissingAnimalsOnlyWhenAsked()
        {
            // Resolved as the registration by reflection gives it; it calls the animals' handler the same way.
            var handler = Locator.Current.GetService<UpdateAlertsCommandHandler>();
            // Clears the animals so that only animal 1 is local, while animal 7 exists only in
            // `_api`.
            Database.Connection.DeleteAll<AnimalModel>();
            Database.Connection.Insert(new AnimalModel { Id = 1, AnimalNr = 101, Status = CowStatus.Actief });
            _api.Animals = new List<AnimalModel> { new AnimalModel { Id = 1, AnimalNr = 101, Status = CowStatus.Actief }, new AnimalModel { Id = 7, AnimalNr = 107, Status = CowStatus.Actief } };
            _api.Alerts = new List<AlertModel> { Alert(1), Alert(7) };

            // With the flag off, both alerts are stored even though animal 7 is not local, and the
            // animals table stays [1].
            await handler.Handle(new UpdateAlertsCommand { UpdateAnimalsWhenMissing = false });
            Assert.Equal(new long[] { 1, 7 }, Stored<AlertModel>(a => a.AnimalId));
            Assert.Equal(new long[] { 1 }, Stored<AnimalModel>(a => a.Id));

            // With the flag on, the handler also fetches the missing animal 7.
            await handler.Handle(new UpdateAlertsCommand { UpdateAnimalsWhenMissing = true });
            Assert.Equal(new long[] { 1, 7 }, Stored<AnimalModel>(a => a.Id));
        }

        [Fact]
        public async Task ABackgroundTriggerSyncsPastTheCooldownAndMarksTheCpu()
        {
            // As BradaRioApplication registers it: with no activity on the screen the app is in the background.
            var importance = typeof(AndroidAppImportanceService).GetInterfaces().Single();
            // Registers it only when absent, so a registration made earlier in the process is
            // kept.
            if (Locator.Current.GetService(importance) == null)
            {
                Locator.CurrentMutable.RegisterConstant(new AndroidAppImportanceService(), importance);
            }
            var trigger = Locator.Current.GetService<IBackgroundSyncService>();
            var cpuMark = Locator.Current.GetService<CpuMarkService>();
            int synchronized = 0;
            // The handler is never removed, so `synchronized` counts every `OnSynchronized` raised
            // during this test.
            Locator.Current.GetService<DataSyncService>().OnSynchronized += (sender, args) => synchronized++;
            _api.Alerts = new List<AlertModel> { Alert(5) };

            // The zero cooldown lasts only for the using block. After disposal the normal cooldown
            // applies again, which the second trigger relies on.
            using (_sync.OverruleCooldownPeriod(TimeSpan.Zero))
            {
                // Waits until the incremental command reports it can execute, failing with a
                // `TimeoutException` after 10 seconds, so the trigger does not find it busy.
                await _sync.IncrementalSyncCommand.CanExecute.Where(can => can).FirstAsync().Timeout(TimeSpan.FromSeconds(10));
                await trigger.Trigger();
            }
            Assert.Equal(1, synchronized);
            Assert.Equal(new long[] { 5 }, Stored<AlertModel>(a => a.AnimalId));
            // A positive mark shows that the background path recorded CPU usage during the sync.
            Assert.True(cpuMark.CpuMark > 0);

            // Within the cooldown a trigger fetches nothing.
            _api.Alerts = new List<AlertModel>();
            // Inside the cooldown again: the empty alert list is not fetched, so the counter stays
            // 1 and animal 5's alert remains.
            await trigger.Trigger();
            Assert.Equal(1, synchronized);
            Assert.Equal(new long[] { 5 }, Stored<AlertModel>(a => a.AnimalId));
        }
    }
}
