/*
 * Sets up the app once at startup: it registers services in Splat's Locator as lazy singletons,
 * wires up every IHandlerFor<T> implementation in its assembly, forces a few services to be built,
 * and runs migrations based on the app version. With lazy registration a factory runs only on the
 * first GetService, so services can be registered in any order as long as all of them are in place
 * before anything resolves them. Two global hooks are installed first, for certificate validation
 * and for unobserved task exceptions. Migrations compare the stored app version with the current
 * one and start background work that is never awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Core.Interfaces;
using BradaRio.Handlers;
using BradaRio.Infrastructure.Shared;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using static BradaRio.Database;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Refit;
using Services;
using Splat;
using Xamarin.Forms;

namespace BradaRio
{
    public class BaseSystem : IEnableLogger
    {
        private static BaseSystem _instance;
        private bool _initialized;

        /// <summary>
        /// Created on first access; the constructor is public as well, and each instance runs Init
        /// once.
        /// </summary>
        public static BaseSystem Instance => _instance ?? (_instance = new BaseSystem());

        public BaseSystem()
        {
            Init();
        }

        public void Init()
        {
            // _initialized belongs to each instance, so this guard only stops repeat calls on the
            // same object.
            if (_initialized) return;
            _initialized = true;

            var watch = AdvancedStopwatch.StartNew();


            // The added callback accepts a server certificate only when no SSL policy errors were
            // reported.
            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            // Fire-and-forget tasks in this class, such as the CPU mark update and the migrations,
            // are never awaited, so their exceptions can surface here. The handler logs the
            // exception and runs the maintenance check only when MaintenanceService judges that
            // the exception points to maintenance.
            TaskScheduler.UnobservedTaskException += async (sender, args) => {
                this.Log().Warn(args.Exception, "Unobserved exception");
                var maintenanceService = Locator.Current.GetService<MaintenanceService>();
                if( maintenanceService.ExceptionIndicatesMaintenance(args.Exception) ) {
                    await maintenanceService.CheckIfServersAreGoneIntoMaintenanceAsync();
                }
            };

            watch.Mark("Stuff");


            // Configuration is read from appsettings.json embedded in this assembly; the file is
            // optional and reloadOnChange is set, and the whole thing is built only when
            // IConfiguration is first resolved.
            Locator.CurrentMutable.RegisterLazySingleton(() =>
            {
                var embeddedProvider = new ManifestEmbeddedFileProvider(GetType().Assembly);
                var contents = embeddedProvider.GetDirectoryContents(".");
                var builder = new ConfigurationBuilder()
                    .SetFileProvider(embeddedProvider)
                    .AddJsonFile("appsettings.json", true, true);
                return builder.Build();
            }, typeof(Microsoft.Extensions.Configuration.IConfiguration), null);

            // Akavache is registered only when no IKeyValueStoreService exists yet, so a store
            // registered before Init takes precedence.
            var keyValueStoreService = Locator.Current.GetService<IKeyValueStoreService>();
            if (keyValueStoreService == null)
            {
                Locator.CurrentMutable.RegisterLazySingleton(() => new AkavacheKeyValueStoreService(), typeof(IKeyValueStoreService), null);
            }

            Locator.CurrentMutable.RegisterLazySingleton(() => new SettingsService(), typeof(SettingsService), null);

            // Factories such as this one resolve their dependencies when they first run, so
            // ApiBaseUrlService, registered further down, is still found.
            Locator.CurrentMutable.RegisterLazySingleton(() => new MaintenanceService(Locator.Current.GetService<IApiBaseUrlService>()), typeof(MaintenanceService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() => new EndOfLifeService(), typeof(EndOfLifeService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() => new BackgroundSyncService(), typeof(IBackgroundSyncService), null);

            Locator.CurrentMutable.RegisterLazySingleton(() => new PhysicalGroupsService(Locator.Current.GetService<SettingsService>()), typeof(PhysicalGroupsService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() => new CpuMarkService(Locator.Current.GetService<IKeyValueStoreService>(), Locator.Current.GetService<IBackgroundSyncService>()), typeof(CpuMarkService), null);

            Locator.CurrentMutable.RegisterLazySingleton(() => new ApiBaseUrlService(Locator.Current.GetService<IKeyValueStoreService>()), typeof(IApiBaseUrlService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() => new AuthenticationService(Locator.Current.GetService<IApiBaseUrlService>()), typeof(IAuthenticationService), null);

            Locator.CurrentMutable.RegisterLazySingleton(() =>
            {
              return new AnalyticsService(
                    Locator.Current.GetService<IAuthenticationService>(),
                    Locator.Current.GetService<CpuMarkService>(),
                    Locator.Current.GetService<Microsoft.Extensions.Configuration.IConfiguration>()
                );
            }, typeof(BradaRio.Services.IAnalyticsService), null);


            Locator.CurrentMutable.RegisterLazySingleton(
                () => new BradaRioApiServiceFactory(
                    Locator.Current.GetService<IApiBaseUrlService>(),
                    Locator.Current.GetService<IAuthenticationService>()), typeof(IBradaRioApiServiceFactory), null);
            Locator.CurrentMutable.RegisterLazySingleton(
                () => new AuthorizationService(Locator.Current.GetService<IAuthenticationService>()), typeof(IAuthorizationService), null);

            Locator.CurrentMutable.RegisterLazySingleton(
                () => new PeriodicWebserviceCall(Locator.Current.GetService<IAuthorizationService>(), Locator.Current.GetService<IAuthenticationService>()), typeof(PeriodicWebserviceCall), null);
            Locator.CurrentMutable.RegisterLazySingleton(
                () => new LegacyNotificationSettingService(), typeof(ILegacyNotificationSettingService), null);
            Locator.CurrentMutable.RegisterLazySingleton(
                () => new UserGuiService(), typeof(IUserGuiService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() =>
              new NotificationsSettingsService(Locator.Current.GetService<ILegacyNotificationSettingService>(),
                    Locator.Current.GetService<IAuthenticationService>(),
                    Locator.Current.GetService<IAuthorizationService>(),
                    Locator.Current.GetService<IBackgroundSyncService>(),
                    Locator.Current.GetService<IBradaRioApiServiceFactory>(),
                    Locator.Current.GetService<PhysicalGroupsService>(),
                    Locator.Current.GetService<IUserGuiService>(),
                    Locator.Current.GetService<IKeyValueStoreService>(),
                    Locator.Current.GetService<INativeNotifications>(),
                    Locator.Current.GetService<IAnalyticsService>()), typeof(NotificationsSettingsService), null);
            Locator.CurrentMutable.RegisterLazySingleton(() =>
              new DataSyncService(Locator.Current.GetService<IBackgroundSyncService>(), Locator.Current.GetService<IAuthenticationService>()), typeof(DataSyncService), null);
            Locator.CurrentMutable.RegisterLazySingleton(
                () => new ActionAlertService(
                    Locator.Current.GetService<IBradaRioApiServiceFactory>()
                    , Locator.Current.GetService<PeriodicWebserviceCall>()), typeof(IActionAlertService), null);

            watch.Mark("Service registration");



            // Collects every type in the assembly that declares IHandlerFor<> that implements at
            // least one closed IHandlerFor<T>, for example a type implementing IHandlerFor<Foo>.
            var genericHandlerType = typeof(IHandlerFor<>);
            var handlers = genericHandlerType.Assembly.GetTypes()
                .SelectMany(typeInAssembly => typeInAssembly.GetInterfaces(), (typeInAssembly, interfaceOfType) => new { typeInAssembly, interfaceOfType })
                .Where(a => a.interfaceOfType.IsGenericType && genericHandlerType.IsAssignableFrom(a.interfaceOfType.GetGenericTypeDefinition()))
                .Select(a => a.typeInAssembly);

            foreach (var type in handlers)
            {
                // Each handler is created through its parameterless constructor on first use.
                Locator.CurrentMutable.RegisterLazySingleton(() => Activator.CreateInstance(type), type, null);

                // and register them so that they respond on ReactiveUI messagebus:
                var interfaces = type.GetInterfaces();
                foreach (var handlerFor in interfaces.Where(x => x.IsGenericType && genericHandlerType.IsAssignableFrom(x.GetGenericTypeDefinition())))
                {
                    // Every IHandlerFor<T> that the handler implements resolves through its
                    // concrete type, so the interface and concrete registrations share one
                    // instance.
                    Locator.CurrentMutable.RegisterLazySingleton(() => Locator.Current.GetService(type), handlerFor, null);
                }
            }

            // These are resolved only after all registrations, so their constructors find every
            // dependency.
            var web = Locator.Current.GetService<PeriodicWebserviceCall>(); // force init
            var sync = Locator.Current.GetService<DataSyncService>(); // force init
            var notifications = Locator.Current.GetService<NotificationsSettingsService>(); // force init

            // Runs on the thread pool without being awaited, so startup does not wait for the CPU
            // mark.
            _ = Task.Run(async () =>
               {
                   var cpuMarkService = Locator.Current.GetService<CpuMarkService>();
                   await cpuMarkService.UpdateMark().ConfigureAwait(false);
               });
            // The marks time separate startup phases: global hooks, registration, and bootup,
            // which includes the forced constructions.
            watch.Mark("Service bootup");
            watch.Stop();
            this.Log().LogStopwatchMarks(watch);

            // Connection comes from the statically imported Database class.
            Connection.Table<AnimalModel>();

            // Despite the name, this runs synchronously; only the work started inside the
            // individual migrations runs in the background.
            AppVersionMigrationsAsync();
        }

        /// <summary>
        /// Runs migrations only when the stored "appVersion" differs from the current one, which
        /// includes a first run (null) and a downgrade. Each migration checks its own threshold,
        /// and the current version is stored straight away without waiting for background work.
        /// Example: stored "1.18.0" upgraded to 1.24.0 skips 1.11.15, then runs 1.19.0 and 1.24.0.
        /// A stored value that Version cannot parse makes its constructor throw.
        /// </summary>
        void AppVersionMigrationsAsync()
        {
            string appVersion = AppVersionUtil.AppVersion.ToString();
            var settingsService = Locator.Current.GetService<SettingsService>();
            var previousAppVersion = settingsService.GetSetting<string>("appVersion", null);

            if (previousAppVersion != appVersion)
            {
                MigrateTo_1_11_15(settingsService, previousAppVersion);
                MigrateTo_1_19_0(previousAppVersion);
                MigrateTo_1_24_0(previousAppVersion);
                settingsService.SetSetting("appVersion", appVersion);
            }
        }

        /// <summary>
        /// Applies only to upgrades from below 1.24.0; a fresh install (null) skips it. Example:
        /// "1.23.4" &lt; 1.24.0, so it runs.
        /// </summary>
        void MigrateTo_1_24_0(string previousAppVersion)
        {
            if (previousAppVersion != null && new Version(previousAppVersion) < new Version(1, 24, 0))
            {
                _ = Task.Run(async () =>
                {
                    var authService = Splat.Locator.Current.GetService<IAuthenticationService>();

                    try
                    {
                        // Reading the token first checks whether it exists; a missing key throws
                        // KeyNotFoundException, which skips both the logout and the invalidation.
                        var accessToken = await BlobCache.Secure.GetObject<AccessTokenModel>(authService.CacheKeyAccessToken).GetAwaiter();

                        // The token is removed from the secure cache only after Logout(false)
                        // completes.
                        await authService.Logout(false).ConfigureAwait(false);

                        await BlobCache.Secure.InvalidateObject<AccessTokenModel>(authService.CacheKeyAccessToken).GetAwaiter();
                    }
                    catch (System.Collections.Generic.KeyNotFoundException)
                    {
                        this.Log().Info("CacheKeyAccessToken no longer available, so no need do do a logout");
                    }
                });
            }
        }

        /// <summary>
        /// Applies only to upgrades from below 1.19.0; IsRegularUser is called in the background
        /// and its result is discarded.
        /// </summary>
        void MigrateTo_1_19_0(string previousAppVersion)
        {
            if (previousAppVersion != null && new Version(previousAppVersion) < new Version(1, 19, 0))
            {
                var authService = Locator.Current.GetService<IAuthenticationService>();
                _ = Task.Run(async () =>
                {
                    await authService.IsRegularUser().ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Unlike the other migrations, this one also runs on a fresh install (null). Example:
        /// "1.10.0" sets the setting to true, while "1.12.0" leaves it unchanged.
        /// </summary>
        void MigrateTo_1_11_15(SettingsService settingsService, string previousAppVersion)
        {
            if (previousAppVersion == null || new Version(previousAppVersion) < new Version(1, 11, 15))
            {
                settingsService.SetSetting("SettingShowActivityOnActivityChart", true);
            }
        }
    }
}
