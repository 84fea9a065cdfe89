/*
 * Keeps a keyed cache of per-sensor ping view models built from find-my-cow commands.
 * ReloadCommandsCommand fills the cache on activation, once at start and then every minute: it
 * syncs with the webservice, reads the local database and merges the result. Two bound lists split
 * the cache by Done state and by the selected reasons and groups. They are re-sorted on a sampled
 * timer tick or a manual trigger, unless sorting is disabled. A 100 ms timer drives colour updates
 * on the sensors, Done/Undo insert action-log rows, and disposing the object fires
 * _disposedSubject, which stops the timers, the sorted bindings and the sync-cooldown overrule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class FindMyCowLocateViewModel : ReactiveObject, IDisposable, IActivatableViewModel
    {
        /// <summary>
        /// Fired once by Dispose and used as the stop signal for every TakeUntil below and for
        /// releasing the sync overrule; Dispose nulls it so the signal is not sent twice.
        /// </summary>
        private Subject<Unit> _disposedSubject = new Subject<Unit>();

        /// <summary>
        /// Writable by callers; its contents are mirrored on the main thread into SelectedReasons,
        /// and each change there refreshes the sensor filter.
        /// </summary>
        public readonly SourceList<string> SelectedReasonsSourceList;
        private readonly ReadOnlyObservableCollection<string> _selectedReasons;

        public readonly SourceList<string> SelectedGroupsSourceList;
        private readonly ReadOnlyObservableCollection<string> _selectedGroups;

        private ReadOnlyObservableCollection<FindMyCowPingViewModel> _sortedPingingSensorsList;
        private ReadOnlyObservableCollection<FindMyCowPingViewModel> _sortedDoneSensorsList;

        /// <summary>
        /// Serializes the command merge, the Done/Undo handlers and the name invalidation, which
        /// all touch AvailableSensors items.
        /// </summary>
        private object _sensorListLock = new object();

        public FindMyCowLocateViewModel()
        {
            Activator = new ViewModelActivator();
            ManualSortTrigger = new Subject<Unit>();
            IsConnected = true;

            SelectedGroupsSourceList = new SourceList<string>();

            SelectedGroupsSourceList.Connect()
                // Guarantee that we will be accessing it from the main thread only.
                .ObserveOn(RxApp.MainThreadScheduler)
                // Create an observable view over the data.
                .Bind(out _selectedGroups)
                .DisposeMany()
                .Subscribe();

            SelectedReasonsSourceList = new SourceList<string>();

            SelectedReasonsSourceList.Connect()
                // Guarantee that we will be accessing it from the main thread only.
                .ObserveOn(RxApp.MainThreadScheduler)
                // Create an observable view over the data.
                .Bind(out _selectedReasons)
                .DisposeMany()
                .Subscribe();

            Settings = new FindMyCowSettings();
            AnimalDataCache = new AutoRefreshAnimalDataCache(TimeSpan.FromMinutes(1));

            var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>()!;
            // The returned handle is kept until disposal, when the _disposedSubject subscription
            // disposes it.
            var syncOverruleHandle = periodicWebserviceCall.OverruleCooldownPeriod(TimeSpan.FromMinutes(5));
            _disposedSubject.Subscribe(_ => syncOverruleHandle.Dispose());

            ReloadCommandsCommand = ReactiveCommand.CreateFromTask(ReloadCommands);

            // ReloadCommands swallows webservice errors itself, so only failures while reading or
            // filtering the database reach this handler and raise the warning.
            ReloadCommandsCommand.ThrownExceptions.Subscribe(ex =>
            {
                NoSyncingWarning = true;
                this.Log().Warn(ex, $"Exception during handling of ReloadCommandsCommand");
            });
            // Merges the returned commands into the cache keyed by MAC address: known sensors get
            // the new command, unknown ones get a new view model sharing this object's Settings
            // and AnimalDataCache.
            ReloadCommandsCommand.Subscribe(commands =>
            {
                lock (_sensorListLock)
                {
                    this.Log().Info("Start syncing fmcCommands to screen");
                    foreach (var fmcCommand in commands)
                    {
                        var model = AvailableSensors.Items.FirstOrDefault(model =>
                            model.IeeeAddress == fmcCommand.MacAddress);
                        if (model != null)
                        {
                            this.Log().Info("Updating command");
                            model.Command = fmcCommand;
                        }
                        else
                        {
                            this.Log().Info("Adding command");
                            model = new FindMyCowPingViewModel(Settings, AnimalDataCache)
                            {
                                IeeeAddress = fmcCommand.MacAddress,
                                Command = fmcCommand
                            };
                            AvailableSensors.AddOrUpdate(model);
                        }
                    }

                    // Any sensor whose MAC is no longer among the returned commands is dropped and
                    // detached from the cache. An empty result therefore clears the whole list.
                    var macAddressesInCommands = commands.Select(x => x.MacAddress).ToList();
                    var toRemove = AvailableSensors.Items.Where(x => !macAddressesInCommands.Contains(x.IeeeAddress)).ToList();
                    this.Log().Info("Removing {0} commands from fmc list", toRemove.Count);
                    AvailableSensors.Remove(toRemove);
                    // Removed view models are disposed after leaving the cache, so the bound lists
                    // have already dropped them.
                    foreach (var removed in toRemove) removed.Dispose();
                }

                // Cleared only after a successful merge, undoing the flag set by the exception
                // handler.
                NoSyncingWarning = false;
            });

            DoneCommand = ReactiveCommand.Create<FindMyCowPingViewModel>(SetCommandDone);

            DoneCommand.ThrownExceptions.Subscribe(ex => { this.Log().Warn(ex, $"Exception during handling of DoneCommand"); });

            UndoneCommand = ReactiveCommand.Create<FindMyCowPingViewModel>(SetCommandUndone);

            UndoneCommand.ThrownExceptions.Subscribe(ex =>
            {
                this.Log().Warn(ex, $"Exception during handling of UndoneCommand");
            });

            // Observable.Interval is cold, so every subscriber to DecayTimer, including each
            // sorted pipeline through ResortWhen, runs its own 100 ms timer until disposal.
            DecayTimer = Observable.Interval(TimeSpan.FromMilliseconds(100)).TakeUntil(_disposedSubject);
            // interval.Value is the tick's sequence number (0, 1, 2, ...) and is what each sensor
            // receives; the measured gap in interval.Interval goes unused here.
            DecayTimer.ObserveOn(RxApp.MainThreadScheduler).TimeInterval().Subscribe(interval =>
            {
                var stopwatch = Stopwatch.StartNew();
                var models = AvailableSensors.Items.ToList();
                foreach (var model in models) model.UpdateColors(interval.Value);
                stopwatch.Stop();
                // A pass longer than the 100 ms tick period means colour updates fall behind the
                // timer.
                if (stopwatch.ElapsedMilliseconds > 100)
                {
                    this.Log().Warn($"Updating screen is taking too much time ({stopwatch.ElapsedMilliseconds} for {models.Count} items)");
                }
            });

            // Must exist before the Connect calls below and before the reload at the end starts;
            // the earlier lambdas read it only when they run.
            AvailableSensors = new SourceCache<FindMyCowPingViewModel, string>(x => x.IeeeAddress);

            // Sample gives about one value per second and the index i counts those samples, so
            // with OrderIntervalSeconds = 5 a resort passes at i = 0, 5, 10, i.e. about every 5 s;
            // 0 or less disables the timed part. Both timed and manual triggers are dropped while
            // DisableSortCounter is above 0.
            ResortWhen = DecayTimer.Sample(TimeSpan.FromSeconds(1)).Where((_, i) => OrderIntervalSeconds > 0 && i % OrderIntervalSeconds == 0).Select(_ => Unit.Default)
                .Merge(ManualSortTrigger).Where(_ => DisableSortCounter <= 0)
                .ObserveOn(RxApp.TaskpoolScheduler);

            // SelectedReasons is the main-thread copy, so these events fire after the source list
            // changes have been marshalled.
            var reasonListObservable = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => ((INotifyCollectionChanged)SelectedReasons).CollectionChanged += h, h => ((INotifyCollectionChanged)SelectedReasons).CollectionChanged -= h);

            var groupListObservable = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => ((INotifyCollectionChanged)SelectedGroups).CollectionChanged += h, h => ((INotifyCollectionChanged)SelectedGroups).CollectionChanged -= h);

            var reasonsGroupsChangedSignal = reasonListObservable.Select(_ => Unit.Default)
                .Merge(groupListObservable.Select(_ => Unit.Default));

            // Refresh re-runs Filter for every item, so a changed reason or group selection moves
            // sensors in or out of both lists.
            reasonsGroupsChangedSignal.Subscribe(_ => AvailableSensors.Refresh());

            // AutoRefresh re-filters a sensor when Done changes, moving it to the done list; the
            // resorter is needed because colour levels change without notifying the sort.
            AvailableSensors.Connect()
                        .AutoRefresh(x => x.Done)
                        .Filter(x => !x.Done && IsCommandInSelection(x))
                        .Sort(new FmcComparer(this), resorter: ResortWhen)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .TakeUntil(_disposedSubject)
                        .Bind(out _sortedPingingSensorsList)
                        .Subscribe();

            // Mirror of the pinging pipeline holding only Done sensors, sorted by the same
            // comparer and resort trigger.
            AvailableSensors.Connect()
                .AutoRefresh(x => x.Done)
                .Filter(x => x.Done && IsCommandInSelection(x))
                .Sort(new FmcComparer(this), resorter: ResortWhen)
                .ObserveOn(RxApp.MainThreadScheduler)
                .TakeUntil(_disposedSubject)
                .Bind(out _sortedDoneSensorsList)
                .Subscribe();

            _sortedPingingSensorsList.WhenValueChanged(x => x.Count).Subscribe(c=>
            {
                this.Log().Debug("FmC List count changed to {0}", c);
            });

            // InvokeCommand only runs when the command can execute, so a tick arriving while a
            // reload is still running is skipped.
            Observable.Merge(Activator.Activated, Observable.Timer(TimeSpan.Zero, TimeSpan.FromMinutes(1)).Select(_ => Unit.Default))
                .TakeUntil(_disposedSubject).ObserveOn(RxApp.MainThreadScheduler).InvokeCommand(ReloadCommandsCommand);

            // WhenAnyValue also emits the current value on subscription, so names are invalidated
            // once at start and again on each change.
            this.WhenAnyValue(model => model.Settings.ShowGroupName).Subscribe(_ =>
            {
                lock (_sensorListLock)
                {
                    foreach (var animalViewModel in AvailableSensors.Items) animalViewModel.InvalidateName();
                }
            });
        }

        /// <summary>
        /// An empty selection means no filter on that axis. Example: reasons {A} and no groups
        /// admits a sensor whose command reason is A; a sensor with no command is excluded.
        /// </summary>
        private bool IsCommandInSelection(FindMyCowPingViewModel model)
        {
            bool filterOnReason;
            if (SelectedReasons.Count == 0)
            {
                filterOnReason = true;
            }
            else
            {
                filterOnReason = model.Command != null && SelectedReasons.Contains(model.Command.Reason);
            }

            bool filterOnGroup;
            if (SelectedGroups.Count == 0)
            {
                filterOnGroup = true;
            }
            else
            {
                filterOnGroup = model.Device?.Animal != null &&
                                SelectedGroups.Contains(model.Device?.Animal.PhysicalGroupName);
            }

            return filterOnReason && filterOnGroup;
        }
        
        /// <summary>
        /// The first range with a positive level wins, from Range1 (7) down to Range7 (1); none
        /// gives 0. Example: Range1 0 and Range2 3 yields 6, stored as the Done log's DoneLevel.
        /// </summary>
        public int GetHighestColorLevel(FindMyCowPingViewModel model)
        {
            if (model.Range1ColorLevel > 0) return 7;
            if (model.Range2ColorLevel > 0) return 6;
            if (model.Range3ColorLevel > 0) return 5;
            if (model.Range4ColorLevel > 0) return 4;
            if (model.Range5ColorLevel > 0) return 3;
            if (model.Range6ColorLevel > 0) return 2;
            if (model.Range7ColorLevel > 0) return 1;
            return 0;
        }

        /// <summary>
        /// Writes a Done row with a UTC timestamp for the sensor's current command and has the
        /// model re-read its actions; sensors without a command are ignored.
        /// </summary>
        private void SetCommandDone(FindMyCowPingViewModel model)
        {
            if (model == null) return;
            lock (_sensorListLock)
            {

                if (model.Command == null) return;
                Database.Connection.Insert(new FmcCommandActionLogModel()
                {
                    CommandId = model.Command.CommandId, Action = FmcCommandActions.Done, TimeStamp = DateTime.UtcNow,
                    DoneLevel = GetHighestColorLevel(model)
                    
                });
                model.ReloadCommandActions();
            }
        }

        /// <summary>
        /// Writes an Undo row for the sensor's current command and has the model re-read its
        /// actions.
        /// </summary>
        private void SetCommandUndone(FindMyCowPingViewModel model)
        {
            if (model == null) return;
            lock (_sensorListLock)
            {

                if (model.Command == null) return;
                Database.Connection.Insert(new FmcCommandActionLogModel()
                {
                    CommandId = model.Command.CommandId, Action = FmcCommandActions.Undo, TimeStamp = DateTime.UtcNow
                });
                model.ReloadCommandActions();
            }
        }

        /// <summary>
        /// Prefers the incremental sync when it can execute, otherwise syncs only find-my-cow
        /// commands; either way sync errors are logged and the local table is read anyway.
        /// </summary>
        private async Task<IList<FmcCommandDatabaseModel>> ReloadCommands()
        {
            try
            {
                var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>()!;
                var shouldUpdate = await periodicWebserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync();
                if (shouldUpdate)
                {
                    await periodicWebserviceCall.IncrementalSyncCommand.Execute();
                }
                else
                {
                    var apiService = Locator.Current.GetService<IBradaRioApiServiceFactory>()!;
                    // ConfigureAwait(false) lets the database read below continue off the captured
                    // context.
                    await PeriodicWebserviceCall.SyncFindMyCowCommands(Database.Connection, apiService, true).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                this.Log().Warn(e, $"Exception during updateing fmc commands");
            }

            var items = Database.Connection.Table<FmcCommandDatabaseModel>().ToList();
            // Takes the highest CommandId per MAC before checking time, so an expired latest
            // command hides older ones for that MAC. Example: StartAt 10:00 UTC, Duration 30, is
            // kept at 10:20 and dropped after 10:30; a start more than 8 hours ahead or Duration 0
            // is also dropped.
            var models = items.GroupBy(model => model.MacAddress).Select(models =>
                models.OrderByDescending(model => model.CommandId).First()).Where(model =>
                model.StartAt.AddMinutes(model.Duration) > DateTime.UtcNow &&
                model.StartAt < DateTime.UtcNow.AddHours(8) && model.Duration != 0).ToList();
            return models;
        }

        [Reactive] public bool NoSyncingWarning { get; set; }

        public FindMyCowSettings Settings { get; set; }

        public AutoRefreshAnimalDataCache AnimalDataCache { get; }

        /// <summary>
        /// Maps the first positive range to 0 (Range1) through 6 (Range7) and none to 7, so nearer
        /// sensors sort first; equal levels compare as 0.
        /// </summary>
        private int OrderSensors(FindMyCowPingViewModel modelA, FindMyCowPingViewModel modelB)
        {
            switch (Settings.OrderType)
            {
                case FindMyCowOrderTypes.AnimalNr:
                    return NaturalStringComparer.Instance.Compare(modelA?.Name, modelB?.Name);
                case FindMyCowOrderTypes.AnimalGroup:
                    return NaturalStringComparer.Instance.Compare(modelA?.Device?.Animal?.PhysicalGroupName,
                        modelB?.Device?.Animal?.PhysicalGroupName);
                case FindMyCowOrderTypes.Distance:
                    var colorLevelA = modelA.Range1ColorLevel > 0 ? 0 :
                        modelA.Range2ColorLevel > 0 ? 1 :
                        modelA.Range3ColorLevel > 0 ? 2 :
                        modelA.Range4ColorLevel > 0 ? 3 :
                        modelA.Range5ColorLevel > 0 ? 4 :
                        modelA.Range6ColorLevel > 0 ? 5 :
                        modelA.Range7ColorLevel > 0 ? 6 : 7;
                    var colorLevelB = modelB.Range1ColorLevel > 0 ? 0 :
                        modelB.Range2ColorLevel > 0 ? 1 :
                        modelB.Range3ColorLevel > 0 ? 2 :
                        modelB.Range4ColorLevel > 0 ? 3 :
                        modelB.Range5ColorLevel > 0 ? 4 :
                        modelB.Range6ColorLevel > 0 ? 5 :
                        modelB.Range7ColorLevel > 0 ? 6 : 7;
                    return Comparer<int>.Default.Compare(colorLevelA, colorLevelB);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// The 100 ms tick stream shared by colour updates and the sampled resort trigger.
        /// </summary>
        public IObservable<long> DecayTimer { get; set; }

        /// <summary>
        /// Selected reasons. If empty, no filter applies
        /// </summary>
        public ReadOnlyObservableCollection<string> SelectedReasons => _selectedReasons;

        /// <summary>
        /// Selected groups. If empty, no filter applies
        /// </summary>
        public ReadOnlyObservableCollection<string> SelectedGroups => _selectedGroups;

        public ReactiveCommand<FindMyCowPingViewModel, Unit> DoneCommand { get; }

        public ReactiveCommand<FindMyCowPingViewModel, Unit> UndoneCommand { get; }

        /// <summary>
        /// Keyed by IeeeAddress, which the merge matches against each command's MAC address.
        /// </summary>
        public SourceCache<FindMyCowPingViewModel, string> AvailableSensors { get; }

        /// <summary>
        /// Sorted collection of FMC-Sensors that aren't done yet
        /// </summary>
        public ReadOnlyObservableCollection<FindMyCowPingViewModel> SortedPingingSensorsList =>
            _sortedPingingSensorsList;

        /// <summary>
        /// Sorted collection of FMC-Sensors that are done
        /// </summary>
        public ReadOnlyObservableCollection<FindMyCowPingViewModel> SortedDoneSensorsList =>
            _sortedDoneSensorsList;

        /// <summary>
        /// If non-zero, sorting of the list of FMC-Sensors is disabled
        /// </summary>
        public int DisableSortCounter { get; set; }


        /// <summary>
        /// Read anew on every sampled tick, so a changed interval applies at the next sample, but i
        /// keeps counting from the start.
        /// </summary>
        public int OrderIntervalSeconds => Settings.SelectedSortInterval.Interval;

        public Subject<Unit> ManualSortTrigger { get; }

        public IObservable<Unit> ResortWhen { get; }

        [Reactive] public bool IsConnected { get; set; }

        [Reactive] public bool FirmwareIsUpgrading { get; set; }

        [Reactive] public int FirmwareProgress { get; set; }

        /// <summary>
        /// Still suppressed while DisableSortCounter is above 0.
        /// </summary>
        public void ManualSort()
        {
            ManualSortTrigger.OnNext(Unit.Default);
        }

        /// <summary>
        /// The cache is disposed on every call; the signal, completion and disposal of
        /// _disposedSubject happen only on the first.
        /// </summary>
        public void Dispose()
        {
            AnimalDataCache.Dispose();

            if (_disposedSubject != null)
            {
                _disposedSubject.OnNext(Unit.Default);
                _disposedSubject.OnCompleted();
                _disposedSubject.Dispose();
                _disposedSubject = null;
            }
        }

        /// <summary>
        /// Pings for unknown addresses or for Done sensors are dropped.
        /// </summary>
        public void AddPing(string ieeeAddress, int lqi, int txPowerLevel)
        {
            var model = AvailableSensors.Lookup(ieeeAddress);
            if (!model.HasValue) return;
            if (model.Value.Done) return; // Completed sensors only need to check for commands
            model.Value.AddPing(lqi, txPowerLevel);
        }

        public ReactiveCommand<System.Reactive.Unit,System.Collections.Generic.IList<BradaRio.Models.FmcCommandDatabaseModel>> ReloadCommandsCommand { get; }

        public ViewModelActivator Activator { get; }

        /// <summary>
        /// Reads the parent's Settings.OrderType on every comparison, so a changed order type shows
        /// at the next resort.
        /// </summary>
        private class FmcComparer : IComparer<FindMyCowPingViewModel>
        {
            private FindMyCowLocateViewModel _parent;

            public FmcComparer(FindMyCowLocateViewModel parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Distance ranks the first positive range as 0 (Range1) up to 7 (no range) and breaks
            /// ties by OutOfRangeSince ascending, where a null time sorts before any value.
            /// Example: both at level 2, x since 10:00 and y since 10:05, puts x first.
            /// </summary>
            public int Compare(FindMyCowPingViewModel x, FindMyCowPingViewModel y)
            {
                switch (_parent.Settings.OrderType)
                {
                    case FindMyCowOrderTypes.AnimalNr:
                        return NaturalStringComparer.Instance.Compare(x?.Name, y?.Name);
                    case FindMyCowOrderTypes.AnimalGroup:
                        return NaturalStringComparer.Instance.Compare(
                            x?.Device?.Animal?.PhysicalGroupName,
                            y?.Device?.Animal?.PhysicalGroupName);
                    case FindMyCowOrderTypes.Distance:
                        var colorLevelX = x.Range1ColorLevel > 0 ? 0 :
                            x.Range2ColorLevel > 0 ? 1 :
                            x.Range3ColorLevel > 0 ? 2 :
                            x.Range4ColorLevel > 0 ? 3 :
                            x.Range5ColorLevel > 0 ? 4 :
                            x.Range6ColorLevel > 0 ? 5 :
                            x.Range7ColorLevel > 0 ? 6 : 7;
                        var colorLevelY = y.Range1ColorLevel > 0 ? 0 :
                            y.Range2ColorLevel > 0 ? 1 :
                            y.Range3ColorLevel > 0 ? 2 :
                            y.Range4ColorLevel > 0 ? 3 :
                            y.Range5ColorLevel > 0 ? 4 :
                            y.Range6ColorLevel > 0 ? 5 :
                            y.Range7ColorLevel > 0 ? 6 : 7;
                        if (colorLevelX != colorLevelY)
                        {
                            return Comparer<int>.Default.Compare(colorLevelX, colorLevelY);
                        }
                        // If the colorLevels are the same then we compare the oldest out-of-range-since time
                        return Comparer<DateTime?>.Default.Compare(x.OutOfRangeSince, y.OutOfRangeSince);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
