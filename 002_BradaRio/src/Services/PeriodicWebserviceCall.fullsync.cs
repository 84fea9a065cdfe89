/*
 * Performs one sync pass for the selected company. It checks the cooldown, starts all web service
 * fetches at once, waits for them together, then replaces the cached tables in a single SQLite
 * transaction. The stored "LastSync" and "LastDevicesSync" times decide whether devices are
 * fetched completely or only as changes, and both are written back only after the data is stored.
 * Any exception, including a company switch detected mid-run, is logged, shown as a no-internet
 * toast and reported as false.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Utilities;
using Services;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Akavache;
using System.Linq;
using BradaRio.Handlers;

namespace BradaRio.Services
{
    public partial class PeriodicWebserviceCall : IEnableLogger
    {
        private async Task<bool> fullSync(IAuthorizationService authorizationService)
        {
            if (_authenticationService.IsCompanySelected == false)
            {
                this.Log().Info($"Skipping sync because user has not selected a company");
                return false;
            }
            // Captured up front so that a company switch during the fetch can be detected before
            // anything is written.
            CompanyModel company = _authenticationService.CurrentCompany;

            try
            {
                var database = Database.Connection;
                var lastSync = await ReadDateTimeFromStore("LastSync");
                // Without a devices timestamp, the general LastSync is used as the devices
                // baseline.
                var lastDevicesSync = await ReadDateTimeFromStore("LastDevicesSync") ?? lastSync;
                var lastNotificationSettingsSync = await ReadDateTimeFromStore("LastNotificationSettingsSync");
                var service = Locator.Current.GetService<IBradaRioApiServiceFactory>();

                // Repeats the can-execute cooldown rule at the moment of running. A null LastSync
                // means a first sync, and a LastSync within CooldownPeriod ends the run with
                // false.
                if (lastSync == null)
                {
                    this.Log().Info("No last sync found, doing full sync");
                }
                else if (lastSync > DateTime.UtcNow - CooldownPeriod)
                {
                    this.Log().Info($"Last sync was less than {CooldownPeriod} ago, skipping sync");
                    return false;
                }
                else
                {
                    this.Log().Info($"Last syncronised on {lastSync.Value.ToLocalTimeWrapper()} local time, doing incremental sync");
                }

                this.Log().Debug($"Start Fetching data");
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                var cmmManageAnimals = Locator.Current.GetService<IHandlerFor<UpdateAnimalsCommand>>();
                // Animals are updated through their own handler, and this is awaited before the
                // other fetches start.
                await cmmManageAnimals.Handle(new UpdateAnimalsCommand(true));

                // These calls return tasks that are not awaited here, so the requests below run
                // concurrently until Task.WhenAll.
                var groups = BradaRioServiceExtension.GetAllGroups(await service.GetInstance());
                var physicalgroups = BradaRioServiceExtension.GetAllPhysicalGroups(await service.GetInstance());
                var settings = BradaRioServiceExtension.GetAllSettings(await service.GetInstance());
                var security = (await service.GetInstance()).GetSecurity();
                var alerts = BradaRioServiceExtension.GetAllAlerts(await service.GetInstance());
                var transitionAlerts = BradaRioServiceExtension.GetAllTransitionAlerts(await service.GetInstance());
                var groupAlerts = BradaRioServiceExtension.GetAllGroupAlerts(await service.GetInstance());
                var actionAlerts = BradaRioServiceExtension.GetAllActionAlerts(await service.GetInstance());

                Task<List<DeviceModel>> devices;
                // With a devices baseline, only devices modified since then are requested;
                // otherwise the complete status is fetched.
                if (lastDevicesSync != null)
                {
                    devices = BradaRioServiceExtension.GetModifiedSystemStatus(await service.GetInstance(), lastDevicesSync.Value);
                }
                else
                {
                    devices = BradaRioServiceExtension.GetCompleteSystemStatus(await service.GetInstance());
                }

                var notificationSettingsService = Locator.Current.GetService<NotificationsSettingsService>();
                Task notificationSettingsTask = Task.CompletedTask;
                // Push registration is retried when it has never been recorded or was last
                // recorded more than 24 hours ago. Otherwise an already completed task keeps the
                // WhenAll unchanged.
                if (lastNotificationSettingsSync == null || 
                    lastNotificationSettingsSync < DateTime.UtcNow.AddHours(-24))
                    notificationSettingsTask = notificationSettingsService.TryRegisterAsync();

                await Task.WhenAll(groups, physicalgroups, settings, security, alerts, transitionAlerts, groupAlerts, actionAlerts, devices, notificationSettingsTask).ConfigureAwait(false);


                // All tasks have completed successfully at this point, so reading Result does not
                // block.
                var groupResults = groups.Result;
                var physicalgroupResults = physicalgroups.Result;
                var settingResults = settings.Result;
                var securityResult = security.Result;
                var alertResults = alerts.Result;
                var transitionAlertResults = transitionAlerts.Result;
                var groupAlertResults = groupAlerts.Result;
                var actionAlertResults = actionAlerts.Result;
                var devicesResult = devices.Result;

                stopwatch.Stop();

                this.Log().Debug($"Fetched {groupResults.Count} groups");
                this.Log().Debug($"Fetched {physicalgroupResults.Count} physicalgroups");
                this.Log().Debug($"Fetched {settingResults.Count} settings");
                this.Log().Debug($"Fetched {alertResults.Count} alerts");
                this.Log().Debug($"Fetched {transitionAlertResults.Count} transitionAlerts");
                this.Log().Debug($"Fetched {groupAlertResults.Count} groupAlerts");
                this.Log().Debug($"Fetched {actionAlertResults.Count} actionAlerts");
                this.Log().Debug($"Fetched {devicesResult.Count} devices");
                this.Log().Debug($"Fetching data done in {stopwatch.ElapsedMilliseconds} milliseconds.");

                stopwatch.Restart();

                // Permissions are applied first. The Find My Cow sync runs only when the returned
                // permissions include that feature, and without rethrow, so its failures do not
                // stop this pass.
                await authorizationService.UpdateSecurity(securityResult).ConfigureAwait(false);

                if (securityResult.Permissions.Contains(Enums.Permissions.FindMyCow.ToString()))
                {
                    await SyncFindMyCowCommands(database, service).ConfigureAwait(false);
                }

                // A switch to another company while fetching aborts the run before the transaction
                // writes this company's data.
                if (_authenticationService.CurrentCompany?.Identifier != company.Identifier)
                    throw new Exception("Compant was changed during update");

                // Each table is emptied and refilled inside one transaction, so an exception rolls
                // back to the previous cache instead of leaving half-replaced tables.
                database.RunInTransaction(() =>
                {
                    // Insert or update
                    database.DeleteAll<GroupModel>();
                    database.InsertAll(groupResults, true);

                    var prev = database.Table<PhysicalGroupModel>().ToList();

                    physicalgroupResults.ForEach(model =>
                    {
                        // Keeps the user's deselections: a group is selected unless a previous row
                        // with the same Id was deselected. New groups therefore start selected.
                        model.IsSelected = !prev.Any(prevModel => prevModel.Id == model.Id && !prevModel.IsSelected);
                    });

                    database.DeleteAll<PhysicalGroupModel>();
                    database.InsertAll(physicalgroupResults, true);

                    database.DeleteAll<Setting>();
                    database.InsertAll(settingResults, true);
                    SettingsUtil.PreloadAllSettings(true);

                    database.DeleteAll<AlertModel>();
                    database.InsertAll(alertResults, true);

                    database.DeleteAll<TransitionAlertModel>();
                    database.InsertAll(transitionAlertResults, true);

                    database.DeleteAll<GroupAlertModel>();
                    database.InsertAll(groupAlertResults, true);

                    database.DeleteAll<ActionAlertModel>();
                    database.InsertAll(actionAlertResults, true);

                    // Incremental device results carry status changes, so active devices are
                    // upserted and devices with any other status are deleted by key. A full result
                    // simply replaces the table with its active devices.
                    if (lastDevicesSync != null)
                    {
                        // Update device:
                        var activeDevices = devicesResult.Where(model => model.Status == DeviceStatus.Active);
                        var deletedDevices = devicesResult.Where(model => model.Status != DeviceStatus.Active);

                        int updatedDevice = 0;
                        foreach (var device in activeDevices)
                        {
                            database.InsertOrReplace(device);
                            updatedDevice += 1;
                        }

                        int deletedDeviceCount = 0;
                        foreach (var device in deletedDevices)
                        {
                            database.Delete(device);
                            deletedDeviceCount += 1;
                        }


                        this.Log().Debug($"Updated {updatedDevice} device, removed {deletedDeviceCount} device");
                    }
                    else
                    {
                        database.DeleteAll<DeviceModel>();
                        database.InsertAll(devicesResult.Where(model => model.Status == DeviceStatus.Active), true);
                    }

                });

                // The next devices baseline is the newest DateModified the server returned, and it
                // never moves backwards. If no returned device has a date, it stays at the old
                // baseline or at 2000-01-01.
                DateTime lastLocalDeviceSync = lastDevicesSync ?? new DateTime(2000, 1, 1, 0, 0, 0);

                if (devicesResult.Any(model => model.DateModified != null))
                {
                    DateTime maxUpdated = devicesResult
                        .Where(model => model.DateModified != null)
                        .Max(model => (DateTime)model.DateModified);

                    if (maxUpdated > lastLocalDeviceSync)
                    {
                        lastLocalDeviceSync = maxUpdated;
                    }
                }

                // Both timestamps are written only after the transaction succeeds, so a failed run
                // is tried again from the same baseline.
                await Akavache.BlobCache.UserAccount.InsertObject("LastSync", DateTime.UtcNow);
                await Akavache.BlobCache.UserAccount.InsertObject("LastDevicesSync", lastLocalDeviceSync);

                stopwatch.Stop();
                this.Log().Debug($"Storing fetched data took {stopwatch.ElapsedMilliseconds} milliseconds");

                // Tells subscribers that fresh data is now in the database.
                RecentlyUpdated.OnNext(Unit.Default);

                await Locator.Current.GetService<EndOfLifeService>().CheckEndOfLifeStatusAsync(service);

                return true;
            }
            catch (Exception exception)
            {
                LogHost.Log(this).Warn(exception, "Error during periodic webservice call.");
                ToastUtilities.ShowNoInternetWarning(Acr.UserDialogs.UserDialogs.Instance);
                return false;
            }
        }
    }
}
