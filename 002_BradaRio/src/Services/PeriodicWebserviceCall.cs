/*
 * Keeps the local SQLite data in step with the web service through two reactive commands that
 * share a cooldown rule and a store of sync timestamps. IncrementalSyncCommand runs fullSync only
 * while its CanExecute holds. That check is recomputed every five seconds, on each push to a proxy
 * subject and after each CanExecute change, by reading "LastSync" from Akavache and comparing it
 * with CooldownPeriod. FullSyncCommand goes through resetAndSync, which clears the timestamps so
 * the next check passes, and then runs the incremental command. Selecting a company wipes the
 * cached tables and requires a full sync to succeed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReactiveUI;
using System.Reactive.Concurrency;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Handlers;
using BradaRio.Models;
using BradaRio.Utilities;
using Splat;
using SQLite;
using Xamarin.Forms;
using Akavache;
using Services;
using Exception = System.Exception;
using System.Reactive;
using System.Reactive.Subjects;
using System.Diagnostics;
using Refit;

namespace BradaRio.Services
{
    public partial class PeriodicWebserviceCall : IEnableLogger
    {
        #region member variables

        /**
         * Do not count other reasons as cooldowns because they are rapid fire request
         */
        private readonly List<TimeSpan> _requestedCooldownPeriods = new() { TimeSpan.FromSeconds(1800) };

        #endregion

        #region properties

        private readonly IAuthenticationService _authenticationService;

        public ReactiveCommand<Unit, bool> IncrementalSyncCommand { get; set; }

        public ReactiveCommand<Unit, bool> FullSyncCommand { get; set; }

        public Subject<Unit> RecentlyUpdated { get; set; }

        public Subject<ActionAlertModel> ActionAlertsUpdated { get; set; } = new();

        public IObservable<bool> IsExecuting { get; private set; }

        /// <summary>
        /// The smallest requested period wins. With the default 1800 s (30 minutes) and an overrule
        /// of 60 s, the cooldown is 60 s until that overrule is disposed. Each overrule adds one
        /// entry and its disposal removes one equal entry, so the list never drops below its single
        /// starting entry.
        /// </summary>
        public TimeSpan CooldownPeriod => _requestedCooldownPeriods.Min();

        #endregion

        #region public methods

        /// <summary>
        /// Lowers the cooldown while the returned disposable is alive and leaves it unchanged if
        /// the period is longer than the current minimum. Equal periods may be added more than
        /// once, and each disposal removes one occurrence.
        /// </summary>
        public IDisposable OverruleCooldownPeriod(TimeSpan requestCooldownPeriod)
        {
            _requestedCooldownPeriods.Add(requestCooldownPeriod);
            return new ActionDisposable(() => _requestedCooldownPeriods.Remove(requestCooldownPeriod));
        }

        #endregion

        public PeriodicWebserviceCall(IAuthorizationService authorizationService, IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;

            RecentlyUpdated = new Subject<Unit>();

            // Pushing to this subject forces an immediate re-evaluation of the can-execute check
            // instead of waiting for the next five-second tick.
            var incrementalSyncIsExecutingProxy = new Subject<Unit>();
            // Each tick or push runs the async check, and SelectMany passes each result on as soon
            // as its store read finishes.
            var incrementalSyncCanExecute = Observable.Interval(TimeSpan.FromSeconds(5))
                .Select(_ => Unit.Default)
                .Merge(incrementalSyncIsExecutingProxy)
                .SelectMany(_ => checkIncrementalSyncCanExecute());

            // Despite its name, the incremental command runs fullSync, which itself decides
            // between a full and an incremental fetch from the stored timestamps.
            IncrementalSyncCommand = ReactiveCommand.CreateFromTask(async _ => await fullSync(authorizationService), incrementalSyncCanExecute);
            IncrementalSyncCommand.ThrownExceptions.Subscribe(exception => LogHost.Default.Warn(exception, "Error during incremental sync"));
            // Every CanExecute change triggers another check through the proxy, so the value is
            // re-read right after an execution starts or ends.
            IncrementalSyncCommand.CanExecute.Subscribe(_ => incrementalSyncIsExecutingProxy.OnNext(Unit.Default));
            IncrementalSyncCommand.CanExecute.Subscribe(canExecute => LogHost.Log(this)
                .Info($"IncrementalSyncCommand.CanExecute is now {canExecute}"));
            IncrementalSyncCommand.IsExecuting.Subscribe(isExecuting => LogHost.Log(this)
                .Info($"IncrementalSyncCommand.IsExecuting is now {isExecuting}"));

            // The full sync gets the incremental command's can-execute stream and proxy so that
            // resetAndSync can force and await a fresh evaluation.
            FullSyncCommand = ReactiveCommand.CreateFromTask(async _ => await resetAndSync(incrementalSyncCanExecute, incrementalSyncIsExecutingProxy));
            FullSyncCommand.ThrownExceptions.Subscribe(exception => LogHost.Default.Warn(exception, "Error during fetching new data"));

            // True while either command runs. CombineLatest emits only after both IsExecuting
            // streams have produced a value.
            IsExecuting = FullSyncCommand.IsExecuting.CombineLatest(IncrementalSyncCommand.IsExecuting, (a, b) => a || b);

            _authenticationService.OnSelectingCompany += (object sender, WaitUntilTasksEventArgs args) =>
            {
                // The task goes into the event's list so the company switch waits on it. Any
                // throw, including a failed sync, faults that task.
                args.WaitUntilTheseTasksFinishedSuccesfully.Add(Task.Run(async () =>
                {
                    // The cached rows belong to the previous company, so these tables are emptied
                    // before the new company is synced.
                    Database.Connection.DeleteAll<AnimalModel>();
                    Database.Connection.DeleteAll<GroupModel>();
                    Database.Connection.DeleteAll<PhysicalGroupModel>();
                    Database.Connection.DeleteAll<Setting>();
                    Database.Connection.DeleteAll<AlertModel>();
                    Database.Connection.DeleteAll<TransitionAlertModel>();
                    Database.Connection.DeleteAll<DeviceModel>();
                    Database.Connection.DeleteAll<FmcCommandDatabaseModel>();
                    Database.Connection.DeleteAll<FmcCommandActionLogModel>();

                    if (!await FullSyncCommand.Execute())
                    {
                        throw new Exception("Data sync was not successfull");
                    }
                }));
            };

            // because a subject only performs `onNext` for subscriber thats subscribed at that time
            incrementalSyncIsExecutingProxy.OnNext(Unit.Default);
        }

        #region reusable methods

        /// <summary>
        /// Returns true when no LastSync is stored or it lies at least CooldownPeriod in the past.
        /// With a 30-minute cooldown and LastSync at 10:00 UTC, a check at 10:20 gives false and
        /// one at 10:30 gives true. The devices timestamp only appears in the log.
        /// </summary>
        private async Task<bool> checkIncrementalSyncCanExecute()
        {
            DateTime? lastSync = await ReadDateTimeFromStore("LastSync").ConfigureAwait(false);
            DateTime? lastDevicesSync = await ReadDateTimeFromStore("LastDevicesSync").ConfigureAwait(false);
            DateTime? lastUpdate = lastDevicesSync ?? lastSync;

            bool canExecute = lastSync == null || (lastSync <= DateTime.UtcNow - CooldownPeriod);

            this.Log().Debug($"incrementalSyncCanExecute: {canExecute} (lastSync:{lastSync}, lastDevicesSync:{lastUpdate})");
            return canExecute;
        }

        /// <summary>
        /// Uploads unsynced Find My Cow action logs, prunes old local rows, then refreshes commands
        /// from the server. Each of the two network phases catches its own errors and rethrows only
        /// when rethrow is set, so without it the pruning still runs after a failed upload.
        /// </summary>
        public static async Task SyncFindMyCowCommands(SQLiteConnection database, IBradaRioApiServiceFactory service, bool rethrow = false)
        {
            try
            {
                // Cleanup FMC commands without CommandId
                database.Table<FmcCommandActionLogModel>().Where(model => model.CommandId == 0).Delete();

                // Rows are marked Synced only after the post returns. If it throws, they stay
                // unsynced and are sent again on the next call.
                var eventsToUpload = database.Table<FmcCommandActionLogModel>()
                    .Where(model => !model.Synced).ToList();

                IIBradaRioService instance = await service.GetInstance();
                await instance.PostNewFindMyCowCommandEvents(eventsToUpload).ConfigureAwait(false); ;

                foreach (var eventToUpload in eventsToUpload)
                {
                    eventToUpload.Synced = true;
                }

                database.UpdateAll(eventsToUpload);
            }
            catch (Exception ex)
            {
                LogHost.Default.Warn(ex, "Error during synchronisation of find my cow commands");
                if (rethrow) throw;
            }


            // Cleanup
            DateTime expireBefore = DateTime.UtcNow.AddDays(-7);
            // Only synced rows older than seven days are removed, so entries not yet uploaded are
            // kept however old. This pruning sits outside both try blocks, so its errors always
            // propagate.
            var localLogs = database.Table<FmcCommandActionLogModel>()
                            .Where(model => model.Synced && model.TimeStamp < expireBefore)
                            .ToList();

            foreach (var localLog in localLogs)
            {
                database.Delete(localLog);
            }

            var localUpdates = database.Table<FmcCommandDatabaseModel>()
                           .Where(model => model.Synced && model.StartAt < expireBefore)
                           .ToList();

            foreach (var localUpdate in localUpdates)
            {
                database.Delete(localUpdate);
            }

            try
            {
                var instance = await service.GetInstance();
                // Asks for commands in a 16-hour window centred on now, from 8 hours back to 8
                // hours ahead, with both bounds formatted as invariant-culture strings.
                var commands = await instance.GetFindMyCowCommandsBetweenDates(
                    DateTime.UtcNow.AddHours(-8).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    DateTime.UtcNow.AddHours(8).ToString(System.Globalization.CultureInfo.InvariantCulture)).ConfigureAwait(false);

                var commandIds = commands
                    .Where(model => model.CommandId.HasValue)
                    .Select(model => model.CommandId.Value)
                    .ToList();

                // Local rows whose CommandId the server returned are overwritten with the server's
                // values. Server commands without a CommandId are ignored throughout.
                var localCommands = database.Table<FmcCommandDatabaseModel>()
                    .Where(model => commandIds.Contains(model.CommandId))
                    .ToList();

                foreach (var fmcCommandDatabaseModel in localCommands)
                {
                    var refreshedCommand = commands.First(model => model.CommandId == fmcCommandDatabaseModel.CommandId);

                    // A missing StartAt becomes DateTime.MinValue, which is earlier than any
                    // seven-day cutoff, so such a synced row is pruned at the next cleanup.
                    fmcCommandDatabaseModel.StartAt = refreshedCommand.StartAt ?? DateTime.MinValue;
                    fmcCommandDatabaseModel.ConfirmedAt = refreshedCommand.ConfirmedAt;
                    fmcCommandDatabaseModel.Reason = refreshedCommand.Reason;
                    fmcCommandDatabaseModel.Duration = refreshedCommand.Duration;
                    fmcCommandDatabaseModel.Error = refreshedCommand.Error;
                    fmcCommandDatabaseModel.MacAddress = refreshedCommand.MacAddress;
                }

                database.UpdateAll(localCommands);

                var updatedItemIds = localCommands.Select(model => model.CommandId).ToList();

                // Server commands with no matching local row are inserted already marked Synced.
                var newCommands = commands
                    .Where(model => model.CommandId.HasValue && !updatedItemIds.Contains(model.CommandId.Value))
                    .Select(model =>
                    {
                        var fmcCommandDatabaseModel = new FmcCommandDatabaseModel
                        {
                            CommandId = model.CommandId.Value,
                            ConfirmedAt = model.ConfirmedAt,
                            StartAt = model.StartAt ?? DateTime.MinValue,
                            Reason = model.Reason,
                            Duration = model.Duration,
                            Error = model.Error,
                            MacAddress = model.MacAddress,
                            Synced = true,
                        };

                        return fmcCommandDatabaseModel;
                    })
                    .ToList();

                var updated = database.InsertAll(newCommands);
                LogHost.Default.Debug($"InsertReplace: {updated}");
            }
            catch (Exception ex)
            {
                LogHost.Default.Warn(ex, "Error during synchronisation of find my cow commands");
                if (rethrow) throw;
            }
        }

        /// <summary>
        /// Returns the stored DateTime converted to UTC, or null on any failure, such as a missing
        /// key. Values before 1 January 2000 are raised to that date, so a default(DateTime) read
        /// back gives 2000-01-01 rather than year 1.
        /// </summary>
        public static async Task<DateTime?> ReadDateTimeFromStore(string key)
        {
            try
            {
                DateTime? value = await Akavache.BlobCache.UserAccount.GetObject<DateTime>(key);

                if (value != null)
                {
                    value = value.Value.ToUniversalTime();
                    if(value < new DateTime(2000, 1, 1))
                    {
                        value = new DateTime(2000, 1, 1);
                    }
                }
                return value;
            }
            catch
            {
                return null;
            }
        }
        #endregion

    }
}
