/*
 * Runs the app in-process against a scripted API to test incremental sync, physical group
 * selection and notification settings. FakeApi is a DispatchProxy behind the API interface: it
 * answers each call from its lists by method name and logs the call. FakeApiFactory hands out that
 * one proxy, and AppFixture stores a signed-in user and company, starts BaseSystem and registers
 * the factory. Tests in the Database collection share that fixture and run one at a time, since
 * they all write the same database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Akavache;
using BradaRio;
using BradaRio.Core;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Models;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using Splat;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>
    /// The API as the tests give it: answers from the lists below, records each call and body.
    /// </summary>
    public class FakeApi : DispatchProxy
    {
        /// <summary>
        /// Tests assign whole new lists here; each call copies the current list, so later changes
        /// do not reach earlier answers.
        /// </summary>
        public List<AnimalModel> Animals = new List<AnimalModel>();
        public List<AlertModel> Alerts = new List<AlertModel>();
        public List<PhysicalGroupModel> PhysicalGroups = new List<PhysicalGroupModel>();
        /// <summary>
        /// Added to under a lock; tests find calls by method name and read their arguments.
        /// </summary>
        public List<(string Method, object[] Args)> Calls = new List<(string, object[])>();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls) Calls.Add((method.Name, args));
            // Chosen by method name only, whatever the arguments; a name not listed gives a null
            // result.
            object result = method.Name switch
            {
                "GetAnimalPage" or "GetModifiedAnimalPage" => new AnimalPageModel { Animals = Animals.ToList(), PageSize = 5000 },
                "GetAlertPage" => new AlertPageModel { Alerts = Alerts.ToList(), PageSize = 5000 },
                "GetTransitionAlertPage" => new TransitionAlertPageModel { TransitionAlerts = new List<TransitionAlertModel>(), PageSize = 5000 },
                "GetGroupAlertPage" => new GroupAlertsPageModel { GroupAlerts = new List<GroupAlertModel>(), PageSize = 5000 },
                "GetActionAlertPage" => new ActionAlertsPageModel { ActionAlerts = new List<ActionAlertModel>(), PageSize = 5000 },
                "GetSystemStatusPage" or "GetModifiedSystemStatusPage" => new DevicePageModel { DevicesDto = new DeviceDtoModel { Devices = new List<DeviceModel>(), PageSize = 5000 } },
                "GetGroups" => new List<GroupModel>(),
                "GetPhysicalGroups" => new PhysicalGroupPageModel { Groups = PhysicalGroups.Select(g => new PhysicalGroupModel { Id = g.Id, Name = g.Name }).ToList() },
                "GetSettings" => new SettingsPageModel { Categories = new List<SettingsCategoryModel>() },
                "GetSecurity" => new SecurityPageModel(),
                "GetEndOfLifeStatus" => new EndOfLifeDto(),
                "PostNotificationSettings" => new NotificationSettingsDto { InstallationId = "installation-1" },
                "GetFindMyCowCommandReasons" => new List<FmcReasonDto>(),
                _ => null,
            };
            // Plain Task methods get a completed task; for Task<T> the matching Task.FromResult<T>
            // is built by reflection, so GetGroups, returning Task<List<GroupModel>>, gets
            // Task.FromResult<List<GroupModel>>(result). Any other return type is expected to be
            // Task<T>.
            return method.ReturnType == typeof(Task)
                ? Task.CompletedTask
                : typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(method.ReturnType.GetGenericArguments()[0]).Invoke(null, new[] { result });
        }
    }

    public class FakeApiFactory : IBradaRioApiServiceFactory
    {
        /// <summary>
        /// The proxy is a generated subclass of FakeApi that implements the interface, hence the
        /// casts through object; one instance per factory keeps a single call log.
        /// </summary>
        public readonly FakeApi Api = (FakeApi)(object)DispatchProxy.Create<IIBradaRioService, FakeApi>();

        public Task<IIBradaRioService> GetInstance() => Task.FromResult((IIBradaRioService)(object)Api);
    }

    /// <summary>
    /// The app as BaseSystem joins it, signed in to a stored company, with the API the tests give.
    /// </summary>
    public class AppFixture
    {
        public readonly FakeApiFactory Factory = new FakeApiFactory();

        /// <summary>
        /// Runs when the test assembly loads, before any fixture, so XDG_DATA_HOME already names a
        /// fresh temporary folder when app code first reads it.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("bradario-tests").FullName);
        }

        public AppFixture()
        {
            // The user and company are stored before BaseSystem starts, so the app starts as
            // signed in to them.
            BlobCache.Secure.InsertObject("Username", "farmer").Wait();
            BlobCache.Secure.InsertObject("SelectedCompany", new CompanyModel { Identifier = "farm-1", Name = "Farm" }).Wait();
            _ = BaseSystem.Instance;
            // Registered after BaseSystem so the locator resolves this factory rather than any the
            // app registered.
            Locator.CurrentMutable.RegisterConstant<IBradaRioApiServiceFactory>(Factory);
            // Waits until authentication has loaded before any test runs.
            Locator.Current.GetService<IAuthenticationService>().IsLoadedTask.Wait();
        }
    }

    /// <summary>
    /// Tests that share the app's database run one after another, after the fixture.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<AppFixture>
    {
    }

    [Collection("Database")]
    public class SyncAndSettingsTests
    {
        private readonly FakeApi _api;
        private readonly PeriodicWebserviceCall _sync = Locator.Current.GetService<PeriodicWebserviceCall>();

        public SyncAndSettingsTests(AppFixture fixture)
        {
            _api = fixture.Factory.Api;
        }

        private async Task<bool> SyncAfterCooldown()
        {
            // The override holds only inside the using, so the incremental sync runs even when the
            // last sync was moments ago.
            using (_sync.OverruleCooldownPeriod(TimeSpan.Zero))
            {
                // True when the sync ran; it is false inside the cooldown.
                return await _sync.IncrementalSyncCommand.Execute();
            }
        }

        /// <summary>
        /// AnimalNr is 100 plus the id, so Cow(9) is number 109, and DateModified is now.
        /// </summary>
        private static AnimalModel Cow(int id, CowStatus status = CowStatus.Actief) =>
            new AnimalModel { Id = id, AnimalNr = 100 + id, Status = status, DateModified = DateTime.UtcNow };

        [Fact]
        public async Task IncrementalSyncStoresAnimalsAndAlertsAndSkipsWithinCooldown()
        {
            _api.Animals = new List<AnimalModel> { Cow(1), Cow(2), Cow(9, CowStatus.Verwijderd) };
            _api.Alerts = new List<AlertModel> { new AlertModel { AnimalId = 1, HealthLevel = AlertLevel.Ill } };

            // The removed cow 9 is not stored, leaving cows 1 and 2.
            Assert.True(await _sync.FullSyncCommand.Execute());
            Assert.Equal(new[] { 1, 2 }, Database.Connection.Table<AnimalModel>().ToList().Select(a => a.Id).OrderBy(id => id));
            Assert.Equal(AlertLevel.Ill, Database.Connection.Get<AlertModel>(1).HealthLevel);

            // Within the cooldown nothing is fetched.
            var calls = _api.Calls.Count;
            // Right after the full sync the cooldown holds: the result is false, and no API call
            // is logged.
            Assert.False(await _sync.IncrementalSyncCommand.Execute());
            Assert.Equal(calls, _api.Calls.Count);

            // After it, only the changes are asked for: a new cow comes, a removed one goes.
            _api.Animals = new List<AnimalModel> { Cow(2, CowStatus.Verwijderd), Cow(3) };
            _api.Alerts = new List<AlertModel>();
            Assert.True(await SyncAfterCooldown());
            Assert.Contains(_api.Calls.Skip(calls), call => call.Method == "GetModifiedAnimalPage");
            // The changed list drops cow 2, now removed, adds cow 3 and leaves cow 1, which it
            // does not mention; the empty alert list clears the stored alert.
            Assert.Equal(new[] { 1, 3 }, Database.Connection.Table<AnimalModel>().ToList().Select(a => a.Id).OrderBy(id => id));
            Assert.Empty(Database.Connection.Table<AlertModel>().ToList());
        }

        [Fact]
        public async Task DeselectedPhysicalGroupStaysDeselectedAcrossAnUpdate()
        {
            var groupsService = Locator.Current.GetService<PhysicalGroupsService>();
            _api.PhysicalGroups = new List<PhysicalGroupModel> { new PhysicalGroupModel { Id = 1, Name = "A" }, new PhysicalGroupModel { Id = 2, Name = "B" } };
            Assert.True(await SyncAfterCooldown());

            var changed = false;
            // The subscription is disposed after the update, so changed records only what
            // UpdateAll raised.
            using (groupsService.GroupsChanged.Subscribe(_ => changed = true))
            {
                var groups = groupsService.GetAllPhysicalGroups();
                groups.Single(g => g.Id == 2).IsSelected = false;
                groupsService.IsAllSelected = false;
                groupsService.UpdateAll(groups);
            }
            Assert.True(changed);

            // FakeApi copies each group into a new model, so the API never sends IsSelected back
            // and the sync must keep the stored choice.
            _api.PhysicalGroups.Add(new PhysicalGroupModel { Id = 3, Name = "C" });
            Assert.True(await SyncAfterCooldown());

            var selection = groupsService.GetAllPhysicalGroups().OrderBy(g => g.Id).Select(g => (g.Id, g.IsSelected));
            // New group 3 arrives selected while group 2 keeps its deselection.
            Assert.Equal(new[] { (1L, true), (2L, false), (3L, true) }, selection);
            Assert.False(groupsService.IsAllSelected);
        }

        [Fact]
        public async Task NotificationSettingsAreSavedAndRegisteredWithTheApi()
        {
            // The same store the service saves to, read back and cleared at the end.
            var store = Locator.Current.GetService<IKeyValueStoreService>();
            // Joined as BaseSystem joins it, with the API the test gives.
            var service = new NotificationsSettingsService(
                Locator.Current.GetService<ILegacyNotificationSettingService>(),
                Locator.Current.GetService<IAuthenticationService>(),
                Locator.Current.GetService<IAuthorizationService>(),
                Locator.Current.GetService<IBackgroundSyncService>(),
                Locator.Current.GetService<IBradaRioApiServiceFactory>(),
                Locator.Current.GetService<PhysicalGroupsService>(),
                Locator.Current.GetService<IUserGuiService>(),
                store,
                null,
                Locator.Current.GetService<IAnalyticsService>());
            try
            {
                // Registering the token posts the settings; the scripted answer carries
                // installation-1, which later updates use.
                await service.SetPlatformSettings("android", "token-1");
                var created = _api.Calls.Last(call => call.Method == "PostNotificationSettings");
                Assert.Equal("token-1", ((NotificationSettingsDto)created.Args[0]).DeviceToken);

                await service.RequestExclusiveAccess();
                var settings = await service.LoadSettings();
                settings.HeatLevel = "heat";
                await service.SaveSettings(settings);
                service.ReleaseExclusiveAccess();

                var updated = _api.Calls.Last(call => call.Method == "PutNotificationSettings");
                Assert.Equal("installation-1", updated.Args[0]);
                Assert.Equal("heat", ((NotificationSettingsDto)updated.Args[1]).HeatLevel);
                var stored = await store.GetAsync<NotificationSettingsDto>(Constants.NotificationSettingsKey);
                Assert.Equal(("installation-1", "token-1", "heat"), (stored.InstallationId, stored.DeviceToken, stored.HeatLevel));
            }
            finally
            {
                // Cleared even on failure so the other tests start with no stored notification
                // settings.
                await store.ClearAsync(Constants.NotificationSettingsKey);
            }
        }
    }
}
