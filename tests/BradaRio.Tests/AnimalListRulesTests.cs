/*
 * Checks, for each list of the home carousel, that its view model shows exactly the animals its
 * rule selects from a nine-animal herd written straight into the app's database. Each case reseeds
 * the tables, initialises a ModuleCollectionCarouselViewModel parent, builds the named list over
 * it, runs the parent's OrderPropertyChangedCommand, then waits for the list's count before
 * comparing animal numbers. The "Database" collection makes xUnit run these cases one at a time
 * alongside the other tests in that collection, which matters because each case deletes and
 * rewrites shared tables.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.ViewModels;
using Splat;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>
    /// Each list of the home carousel, built as ModuleCollectionCarouselPage builds it, over one
    /// small herd in the app's database.
    /// </summary>
    [Collection("Database")]
    public class AnimalListRulesTests
    {
        /// <summary>
        /// Each row pairs a list name with the expected animal numbers in ascending order, to match
        /// the sorted comparison below; for example NonSync expects 2 and 3, the cows whose sensors
        /// in SeedHerd are S2, never synchronised, and S3, last synchronised two days ago, while S1
        /// and S4 synchronised an hour ago.
        /// </summary>
        [Theory]
        [InlineData("Heat", new[] { 1 })]
        [InlineData("Health", new[] { 2 })]
        [InlineData("TransitionAlerts", new[] { 4 })]
        [InlineData("NonSync", new[] { 2, 3 })]
        [InlineData("Milking", new[] { 1, 2, 3, 8, 9 })]
        [InlineData("Dry", new[] { 4 })]
        [InlineData("Young", new[] { 5, 6, 7 })]
        [InlineData("NotLinked", new[] { 5, 6, 7, 8, 9 })]
        [InlineData("CloseUpCow", new[] { 3 })]
        [InlineData("FreshCow", new[] { 1 })]
        [InlineData("OpenCow", new[] { 2 })]
        [InlineData("OpenYoungCow", new[] { 5 })]
        public async Task ListShowsTheAnimalsItsRulePicks(string list, int[] expected)
        {
            // The discarded read runs BaseSystem.Instance's getter for its side effects before the
            // service locator is used on the next line.
            _ = BaseSystem.Instance;
            Locator.Current.GetService<Services.PhysicalGroupsService>().IsAllSelected = true;
            SeedHerd();
            var parent = new ModuleCollectionCarouselViewModel(null, null, excludeGroups: true);
            await parent.InitializeCommand.Execute();

            // The last four lists come from CreateInstance factories instead of constructors; the
            // default arm builds OpenYoungCow, so any name not matched above also yields that
            // list.
            BaseAnimalListViewModel viewModel = list switch
            {
                "Heat" => new HeatAlertListViewModel(parent),
                "Health" => new HealthAlertListViewModel(parent),
                "TransitionAlerts" => new TransitionAlertsListViewModel(parent),
                "NonSync" => new NonSyncCowListViewModel(parent),
                "Milking" => new MilkingCowListViewModel(parent),
                "Dry" => new DryCowListViewModel(parent),
                "Young" => new YoungCowListViewModel(parent),
                "NotLinked" => new NotLinkedCowListViewModel(parent),
                "CloseUpCow" => CloseUpCowListViewModel.CreateInstance(parent),
                "FreshCow" => FreshCowListViewModel.CreateInstance(parent),
                "OpenCow" => OpenCowListViewModel.CreateInstance(parent),
                _ => OpenYoungCowListViewModel.CreateInstance(parent),
            };
            await parent.OrderPropertyChangedCommand.Execute();

            // The list is bound on the thread its change comes from, and its count is set after each row:
            // it is read once the count is in.
            for (var i = 0; i < 50 && viewModel.AnimalCount != expected.Length; i++)
            {
                // At most 50 waits of 100 ms, about five seconds; if the count never matches, the
                // loop simply ends and the assertions below report the difference.
                await Task.Delay(100);
            }

            // Numbers are sorted before comparing, so the list's own display order does not affect
            // the result.
            Assert.Equal(expected, viewModel.AnimalsList.Select(a => a.AnimalNr.Value).OrderBy(n => n));
            Assert.Equal(expected.Length, viewModel.AnimalCount);
        }

        /// <summary>
        /// Nine animals; the comments name the lists each belongs to.
        /// </summary>
        private static void SeedHerd()
        {
            // All six tables are emptied so rows written by earlier cases or other tests in the
            // collection cannot reach the lists.
            var db = Database.Connection;
            db.DeleteAll<AnimalModel>();
            db.DeleteAll<AlertModel>();
            db.DeleteAll<TransitionAlertModel>();
            db.DeleteAll<DeviceModel>();
            db.DeleteAll<ActionAlertModel>();
            db.DeleteAll<Setting>();
            // The Setting rows are deleted first and PreloadAllSettings(true) runs after, so the
            // rules read settings from what that call loads rather than from an earlier test's
            // saved values.
            Utilities.SettingsUtil.PreloadAllSettings(true);

            // One instant anchors every date, so each offset is exact; for cow 1, daysInMilk 10
            // gives LastCalvingDate of now minus 10 days.
            var now = DateTime.UtcNow;
            // Id and AnimalNr are both the given number, so the alert rows' AnimalId and the
            // expected list numbers name the same animal; omitted arguments leave the dates and
            // DeviceId null.
            AnimalModel Cow(int id, string group, FertilityStatus status, int? daysInMilk = null, int? daysPregnant = null,
                            int? ageInMonths = null, string device = null) => new AnimalModel
            {
                Id = id,
                AnimalNr = id,
                BiologicalGroup = group,
                FertilityStatus = status,
                LastCalvingDate = daysInMilk == null ? null : now.AddDays(-daysInMilk.Value),
                PregnancyDate = daysPregnant == null ? null : now.AddDays(-daysPregnant.Value),
                DateOfBirth = ageInMonths == null ? null : now.AddMonths(-ageInMonths.Value),
                DeviceId = device
            };

            db.InsertAll(new[]
            {
                Cow(1, "M", FertilityStatus.Calving, daysInMilk: 10, device: "S1"),                       // heat, milking, fresh
                Cow(2, "M", FertilityStatus.Heat, daysInMilk: 100, device: "S2"),                         // health, milking, open, not synced
                Cow(3, "M", FertilityStatus.PregnancyTest_Positive, daysInMilk: 250, daysPregnant: 270, device: "S3"), // snoozed heat, close-up, not synced
                Cow(4, "D", FertilityStatus.DryOff, daysPregnant: 200, device: "S4"),                     // transition, dry
                Cow(5, "J", FertilityStatus.None, ageInMonths: 20),                                       // young, open young stock
                Cow(6, "J", FertilityStatus.None, ageInMonths: 10),                                       // young
                Cow(7, "J", FertilityStatus.Mating, ageInMonths: 20),                                     // young
                Cow(8, "M", FertilityStatus.NoBreed, daysInMilk: 30),                                     // milking
                Cow(9, "M", FertilityStatus.PregnancyTest_Positive, daysInMilk: 150, daysPregnant: 100),  // milking
            });
            // Cows 1 and 3 both get InHeat alerts, yet Heat expects only cow 1: alert 33 of cow 3
            // carries a Snooze action ending five hours from now. Cows 5 to 9 get no device,
            // matching the NotLinked row.
            db.InsertAll(new object[]
            {
                new AlertModel { AnimalId = 1, LatestHeatAlertId = 11, HeatAlertDateTime = now.AddHours(-2), HeatLevel = AlertLevel.InHeat },
                new AlertModel { AnimalId = 2, LatestHealthAlertId = 22, HealthAlertDateTime = now.AddHours(-3), HealthLevel = AlertLevel.Ill },
                new AlertModel { AnimalId = 3, LatestHeatAlertId = 33, HeatAlertDateTime = now.AddHours(-4), HeatLevel = AlertLevel.InHeat },
                new ActionAlertModel { AlertId = 33, AlertType = "Heat", Action = "Snooze", DateCreated = now.AddHours(-1), SnoozeEnd = now.AddHours(5) },
                new TransitionAlertModel { AnimalId = 4, Id = 44, LastAlertDate = now.AddHours(-5), TransitionAlertDays = 2 },
                new DeviceModel { MacAddress = "S1", Type = DeviceType.SensOor, LastSynchonisation = now.AddHours(-1) },
                new DeviceModel { MacAddress = "S2", Type = DeviceType.SensOor },
                new DeviceModel { MacAddress = "S3", Type = DeviceType.SensOor, LastSynchonisation = now.AddDays(-2) },
                new DeviceModel { MacAddress = "S4", Type = DeviceType.SensOor, LastSynchonisation = now.AddHours(-1) },
            });
        }
    }
}
