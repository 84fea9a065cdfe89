/*
 * Keeps an in-memory cache of animals, keyed by Id and rebuilt from the local database tables,
 * that this view model exposes to other code. A reload reads and joins the tables on a background
 * task, then replaces the cache contents in one edit; a lock-guarded flag makes any reload request
 * that arrives while one is running return at once. InitializeCommand does the first load once and
 * raises OnDataReady. After that, sync events, web service updates and group changes, throttled to
 * 300 ms, start reloads on the main thread. Sort orders come from settings at construction, and
 * Dispose releases the cache and the change subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using DynamicData;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class ModuleCollectionCarouselViewModel : ReactiveObject, IDisposable
    {
        private readonly DataSyncService _alertsSyncService;
        private readonly PhysicalGroupsService _physicalGroupsService;

        /// <summary>
        /// Guards _currentlyLoading, which ReloadAllAnimalsFromDatabase sets so that an overlapping
        /// reload returns immediately instead of running the joins twice.
        /// </summary>
        private readonly object _currentlyLoadingLock = new object();
        private bool _currentlyLoading;

        /// <summary>
        /// Guards _initiallyLoaded; until it is set by the first load, change notifications from
        /// the merged event sources start no reload.
        /// </summary>
        private readonly object _initiallyLoadedLock = new object();
        private bool _initiallyLoaded;

        /// <summary>
        /// When true, each reload filters animals by the group selection held in
        /// PhysicalGroupsService.
        /// </summary>
        private readonly bool _excludeGroups;

        /// <summary>
        /// Keyed by AnimalModel.Id, so an animal added twice replaces its earlier entry instead of
        /// appearing twice.
        /// </summary>
        public readonly SourceCache<AnimalModel, int> AllAnimalsSourceList;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public ReactiveCommand<Unit, Unit> ReloadAllAnimalsFromDatabaseCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> InitializeCommand { get; private set; }

        [Reactive] public OrderColumn OrderProperty { get; set; }

        [Reactive] public OrderColumnGroupAlerts OrderGroupAlertsProperty { get; set; }

        public OrderColumnRemovedAlerts OrderRemovedAlertsProperty { get; set; }

        public ReactiveCommand<Unit, Unit> OrderPropertyChangedCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> OrderGroupAlertsPropertyChangedCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> OrderRemovedAlertsPropertyChangedCommand { get; private set; }

        public event EventHandler OnDataReady;

        /// <summary>
        /// Services passed as null are resolved from Splat's Locator, so the parameters are only
        /// needed to supply specific instances.
        /// </summary>
        public ModuleCollectionCarouselViewModel(DataSyncService alertsSyncService = null, PhysicalGroupsService physicalGroupsService = null, bool excludeGroups = true)
        {
            _excludeGroups = excludeGroups;

            _alertsSyncService = alertsSyncService ?? Locator.Current.GetService<DataSyncService>();
            _physicalGroupsService = physicalGroupsService ?? Locator.Current.GetService<PhysicalGroupsService>();

            var settingsSystem = Locator.Current.GetService<SettingsService>();

            OrderProperty = settingsSystem.GetSetting("OrderPropertyAnimals", OrderColumn.LastAlertDate);
            OrderPropertyChangedCommand = ReactiveCommand.Create(() => { }); // No-op

            OrderGroupAlertsProperty = settingsSystem.GetSetting("OrderPropertyGroupAlerts", OrderColumnGroupAlerts.LastAlertDate);
            OrderGroupAlertsPropertyChangedCommand = ReactiveCommand.Create(() => { }); // No-op

            OrderRemovedAlertsProperty = settingsSystem.GetSetting("OrderPropertyRemovedAlerts", OrderColumnRemovedAlerts.DateCreated);
            OrderRemovedAlertsPropertyChangedCommand = ReactiveCommand.Create(() => { }); // No-op

            AllAnimalsSourceList = new SourceCache<AnimalModel, int>(c => c.Id);
            // Adding the cache to the disposable group means Dispose also disposes the cache.
            _compositeDisposable = new CompositeDisposable(AllAnimalsSourceList);

            // The outputScheduler makes the command deliver its completion on the UI thread.
            ReloadAllAnimalsFromDatabaseCommand = ReactiveCommand.CreateFromTask(_ => ReloadAllAnimalsFromDatabase(), outputScheduler: RxApp.MainThreadScheduler);

            InitializeCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var val = false;
                lock (_initiallyLoadedLock)
                {
                    val = _initiallyLoaded;
                }
                if (!val)
                {
                    // If another reload is already running, this awaited call returns at once, so
                    // the flag below can be set before that other reload has filled the cache.
                    await ReloadAllAnimalsFromDatabaseCommand.Execute();
                    lock (_initiallyLoadedLock)
                    {
                        _initiallyLoaded = true;
                        // Raised only after the awaited reload, so handlers normally see a filled
                        // cache, and only on the first successful pass.
                        OnDataReady?.Invoke(this, EventArgs.Empty);
                    }
                }
            });

            var webservice = Locator.Current.GetService<PeriodicWebserviceCall>();
            // All four sources are reduced to Unit so they can be merged; Throttle emits only
            // after 300 ms without a new event, e.g. a sync at 0 ms and a group change at 100 ms
            // give one reload at about 400 ms.
            Observable.Merge(
                    Observable.FromEventPattern<EventHandler, EventArgs>(
                        h => _alertsSyncService.OnSynchronized += h,
                        h => _alertsSyncService.OnSynchronized -= h).Select(_ => Unit.Default),
                    webservice.RecentlyUpdated,
                    webservice.ActionAlertsUpdated.Select(_ => Unit.Default),
                    _physicalGroupsService.GroupsChanged)
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Subscribe(_ =>
                {
                    // Events before the first load are dropped; InitializeCommand performs that
                    // load.
                    if (_initiallyLoaded)
                    {
                        NotifyAnimalsChanged();
                    }
                })
                .DisposeWith(_compositeDisposable);
        }

        private async Task ReloadAllAnimalsFromDatabase()
        {
            lock (_currentlyLoadingLock)
            {
                // A second caller does not wait for the running reload; it returns with nothing
                // done.
                if (_currentlyLoading)
                {
                    return;
                }

                _currentlyLoading = true;
            }

            try
            {
                var animalsToAdd = new List<AnimalModel>();

                await Task.Run(() =>
                {
                    // Each table becomes a dictionary so the loop below joins animals to groups,
                    // alerts and devices by key lookup; alerts are keyed by AnimalId, so each
                    // lookup yields at most one alert per animal.
                    var physicalGroups = Database.Connection.Table<PhysicalGroupModel>().ToDictionaryForgiving(model => model.Id);
                    var animals = Database.Connection.Table<AnimalModel>().ToDictionaryForgiving(model => model.Id);
                    var alerts = Database.Connection.Table<AlertModel>().ToDictionaryForgiving(model => model.AnimalId);
                    var transitionAlerts = Database.Connection.Table<TransitionAlertModel>().ToDictionaryForgiving(model => model.AnimalId);
                    var devices = Database.Connection.Table<DeviceModel>().ToDictionaryForgiving(model => model.MacAddress);
                    // Action alerts are keyed by the AlertId text followed by the AlertType text.
                    var actionAlerts = Database.Connection.Table<ActionAlertModel>().ToDictionaryForgiving(model => $"{model.AlertId}{model.AlertType}");

                    foreach (var model in animals.Values)
                    {
                        // Animals with this fertility status are never added to the cache.
                        if (model.FertilityStatus == FertilityStatus.PregnancyTest_WithoutResuls)
                        {
                            continue;
                        }

                        if (model.Group.HasValue)
                        {
                            // The null-conditional leaves the name null when the group id has no
                            // row in the groups table.
                            model.PhysicalGroupName = physicalGroups.GetValue(model.Group.Value)?.Name;
                        }
                        else
                        {
                            // Group is null here, so the concatenation gives an empty string, not
                            // null.
                            model.PhysicalGroupName = model.Group + "";
                        }
                        model.Alert = alerts.GetValue(model.Id);
                        model.TransitionAlert = transitionAlerts.GetValue(model.Id);

                        model.ResetSnoozedAlerts(actionAlerts);

                        model.Device = devices.GetValue(model.DeviceId);
                        // The parent device is filled from the same device lookup only when it is
                        // not already set.
                        if (model.Device != null && model.Device.Parent == null)
                        {
                            model.Device.Parent = devices.GetValue(model.Device.ParentMacAddress);
                        }

                        // Filtering applies only when not all groups are selected: an animal with
                        // no group passes if the "not in group" option is selected, and otherwise
                        // an animal passes only if its group's IsSelected is true, e.g. an animal
                        // in an unselected group 5 is skipped.
                        if (_excludeGroups && !_physicalGroupsService.IsAllSelected)
                        {
                            if (_physicalGroupsService.IsNotInGroupSelected && model.Group == null)
                            {
                                // Let it pass. 
                            }
                            else if (!_excludeGroups || model.Group == null || physicalGroups.GetValue(model.Group.Value)?.IsSelected != true)
                            {
                                continue;
                            }
                        }

                        animalsToAdd.Add(model);
                    }
                });

                // Clearing and adding inside one Edit sends subscribers a single change set
                // instead of an empty intermediate state.
                AllAnimalsSourceList.Edit(innerList =>
                {
                    innerList.Clear();
                    innerList.AddOrUpdate(animalsToAdd);
                });
            }
            finally
            {
                // Resetting in finally means a failed database read does not block later reloads.
                lock (_currentlyLoadingLock)
                {
                    _currentlyLoading = false;
                }
            }

        }

        public void Dispose()
        {
            _compositeDisposable.Dispose();
        }

        public void NotifyAnimalsChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The empty error handler keeps a failed reload from surfacing as an unhandled
                // error on this subscription.
                ReloadAllAnimalsFromDatabaseCommand.Execute().Subscribe(_ => { }, _ => { });
            });
        }
    }
}
