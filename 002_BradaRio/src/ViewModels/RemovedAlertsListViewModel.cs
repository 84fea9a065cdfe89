/*
 * Keeps a sorted, UI-bound list of action alerts whose snooze end is still in the future, narrowed
 * by the physical group selection, and opens an animal's details or chart from that list. A
 * background reload reads alerts, groups and animals from the SQLite database, resolves each
 * alert's animal, applies the group filter, and replaces the contents of a keyed source cache in
 * one edit. The cache feeds a sorted read-only collection on the main thread, and the sort
 * comparer is rebuilt each time the parent view model signals a new sort order. Reloads run once
 * at construction and again, throttled, after sync events, periodic webservice updates and group
 * changes.
 */
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using BradaRio.Translations;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace BradaRio.ViewModels
{
    public class RemovedAlertsListViewModel : ReactiveObject
    {
        [Reactive] public String Title { get; set; }
        [Reactive] public String Icon { get; set; }
        [Reactive] public int RemovedAlertsCount { get; set; }
        [Reactive] public bool IsRefreshing { get; set; }

        public ReactiveCommand<Unit, Unit> ForceReload { get; private set; }
        /// <summary>
        /// Items are keyed by AlertId followed by AlertType, so alert 7 of type "Heat" has the key
        /// "7Heat". The same id under two types gives two entries, and adding an existing key
        /// replaces that entry.
        /// </summary>
        public readonly DynamicData.SourceCache<ActionAlertModel, string> _removedAlertsSourceList;
        public ReactiveCommand<Unit, Unit> ReloadRemovedAlertsFromDatabaseCommand { get; private set; }

        private readonly ReadOnlyObservableCollection<ActionAlertModel> _removedAlertsList;

        public ReadOnlyObservableCollection<ActionAlertModel> RemovedAlertsList => _removedAlertsList;
        protected CompositeDisposable CompositeDisposable;

        /// <summary>
        /// Emits a new comparer each time the parent's OrderRemovedAlertsPropertyChangedCommand
        /// fires, and the Sort in the constructor uses the latest one.
        /// </summary>
        public IObservable<IComparer<ActionAlertModel>> OrderPropertyComparer;
        public ReactiveCommand<AnimalModel, Unit> AnimalSelectionCommand { get; private set; }
        public ReactiveCommand<(AnimalModel animal, AlertType alertType), Unit> NavigateToChartCommand { get; private set; }

        private readonly ModuleCollectionCarouselViewModel _parentViewModel;
        private readonly DataSyncService _alertsSyncService;
        private readonly PhysicalGroupsService _physicalGroupsService;

        public RemovedAlertsListViewModel(ModuleCollectionCarouselViewModel parentViewModel,
                                          DataSyncService? alertsSyncService = null,
                                          PhysicalGroupsService? physicalGroupsService = null)
        {
            Title = Translations.Translations.RemovedAlerts;
            Icon = "List.png";
            CompositeDisposable = new CompositeDisposable();
            _parentViewModel = parentViewModel;
            _alertsSyncService = alertsSyncService ?? Locator.Current.GetService<DataSyncService>();
            _physicalGroupsService = physicalGroupsService ?? Locator.Current.GetService<PhysicalGroupsService>();
            OrderPropertyComparer = parentViewModel.OrderRemovedAlertsPropertyChangedCommand
                                                   .Select(_ => SelectSortOrderComparer(parentViewModel));

            _removedAlertsSourceList = new SourceCache<ActionAlertModel, string>(aa => aa.AlertId.ToString() + aa.AlertType);
            // A change set of more than 100 changes re-sorts everything instead of item by item,
            // and more than 25 changes reset the bound collection in one go. ObserveOn is needed
            // because the reload edits the cache from a thread-pool thread while the bound
            // collection is read by the UI.
            _removedAlertsSourceList.Connect()
                                    .Sort(OrderPropertyComparer, SortOptimisations.None, 100)
                                    .ObserveOn(RxApp.MainThreadScheduler)
                                    .Bind(out _removedAlertsList, 25)
                                    .DisposeMany()
                                    .Subscribe()
                                    .DisposeWith(CompositeDisposable);

            ReloadRemovedAlertsFromDatabaseCommand = ReactiveCommand.CreateFromTask(async _ => await ReloadRemovedAlertsFromDatabase(),
                                                                              outputScheduler: RxApp.MainThreadScheduler);
            // Starts the first load as soon as the view model is built, without waiting for it.
            ReloadRemovedAlertsFromDatabaseCommand.Execute().Subscribe();
            // A ReactiveCommand reports CanExecute false while it is running, so a forced reload
            // during a running reload does nothing rather than queueing a second one.
            ForceReload = ReactiveCommand.CreateFromTask(async () =>
            {
                var canExecute = await ReloadRemovedAlertsFromDatabaseCommand.CanExecute.FirstAsync();
                if (canExecute)
                {
                    await ReloadRemovedAlertsFromDatabaseCommand.Execute();
                }
            });
            ForceReload.ThrownExceptions.Subscribe(ex => this.Log()
                                                             .Warn(ex, "Exception in ForceReload"));

            // True when either command is running. IsRefreshing turns true at once, but false only
            // after 0.5 s without change. For example, a reload that ends after 0.2 s still shows
            // the refresh indicator until 0.5 s after it ended.
            var refreshingObservable = Observable.CombineLatest(ForceReload.IsExecuting,
                                                                ReloadRemovedAlertsFromDatabaseCommand.IsExecuting)
                                                 .Select(list => list.Any(b => b))
                                                 .ObserveOn(RxApp.MainThreadScheduler);
            refreshingObservable.Where(b => b == true).Subscribe(b => IsRefreshing = b);
            refreshingObservable.Throttle(TimeSpan.FromSeconds(0.5))
                                .ObserveOn(RxApp.MainThreadScheduler)
                                .Subscribe(b => IsRefreshing = b);

            var periodicWebserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();

            // Any of the four sources triggers a reload. A burst of events less than 300 ms apart
            // causes a single reload, 300 ms after the last event.
            Observable.Merge(
                          Observable.FromEventPattern(
                                        h => _alertsSyncService.OnSynchronized += h,
                                        h => _alertsSyncService.OnSynchronized -= h)
                                    .Select(_ => Unit.Default),
                          periodicWebserviceCall.RecentlyUpdated, 
                          periodicWebserviceCall.ActionAlertsUpdated.Select(_ => Unit.Default),
                          _physicalGroupsService.GroupsChanged)
                      .Throttle(TimeSpan.FromMilliseconds(300))
                      .Subscribe(_ => ReloadRemovedAlertsFromDatabaseCommand.Execute().Subscribe())
                      .DisposeWith(CompositeDisposable);
            CreateButtonClickCommands();
        }

        /// <summary>
        /// Both commands build the navigation list from GetOriginalAnimals and pick the tapped
        /// animal by Id. If no animal matches, a null selection is passed to the navigator.
        /// Failures are only logged.
        /// </summary>
        private void CreateButtonClickCommands()
        {
            AnimalSelectionCommand = ReactiveCommand.CreateFromTask<AnimalModel>(async (animal) =>
            {
                var animals = GetOriginalAnimals();
                var selectedAnimal = animals.FirstOrDefault(a => a.Id == animal.Id);
                var cowDetailsCollectionPage = new CowDetailsCollectionPageNavigator(null);
                await cowDetailsCollectionPage.ToCowDetails(animals, selectedAnimal);
            });
            AnimalSelectionCommand.ThrownExceptions.Subscribe(exception =>
            {
                this.Log()
                    .Error(exception, $"Error in {nameof(AnimalSelectionCommand)}");
            });

            NavigateToChartCommand = ReactiveCommand.CreateFromTask<(AnimalModel animal, AlertType alertType)>(async args =>
            {
                var animals = GetOriginalAnimals();
                var selectedAnimal = animals.FirstOrDefault(a => a.Id == args.animal.Id);
                var cowDetailsCollectionPage = new CowDetailsCollectionPageNavigator(null);
                await cowDetailsCollectionPage.ToChart(animals, selectedAnimal, args.alertType);
            });
            NavigateToChartCommand.ThrownExceptions.Subscribe(exception =>
            {
                this.Log()
                    .Error(exception, $"Error in {nameof(NavigateToChartCommand)}");
            });
        }

        /// <summary>
        /// All database work and the cache edit run on a thread-pool thread through Task.Run.
        /// </summary>
        private async Task ReloadRemovedAlertsFromDatabase()
        {
            await Task.Run(() =>
            {
                var utcNow = DateTime.UtcNow;
                TableQuery<ActionAlertModel> removedAlerts = Database.Connection.Table<ActionAlertModel>();
                // Keeps only alerts removed or still snoozed: their snooze end is set and not yet past, compared in UTC.
                List<ActionAlertModel> aaList = removedAlerts.Where(aa => aa.SnoozeEnd != null && aa.SnoozeEnd > utcNow).ToList();
                Dictionary<long, PhysicalGroupModel?> allGroups = Database.Connection.Table<PhysicalGroupModel>().ToDictionaryForgiving(model => model.Id);

                var alertsToAdd = new List<ActionAlertModel>();
                foreach (var aa in aaList)
                {
                    AnimalModel? animal = GetAnimal(aa);
                    if (animal is null)
                    {
                        continue;
                    }

                    // If all groups are selected, every alert with an animal is kept. Otherwise,
                    // an animal without a group is kept only when the "not in group" option is
                    // selected. An animal with a group is kept only if that group exists and is
                    // selected. For example, with "all" off, "not in group" on, and the animal in
                    // group 3 whose IsSelected is false, the alert is dropped.
                    if (!_physicalGroupsService.IsAllSelected)
                    {
                        if (!_physicalGroupsService.IsNotInGroupSelected || animal.Group.HasValue)
                        {
                            if (!animal.Group.HasValue)
                            {
                                continue;
                            }

                            var group = allGroups.GetValue(animal.Group.Value);
                            if (!(group?.IsSelected ?? false))
                            {
                                continue;
                            }
                        }
                    }

                    // The animal is attached so that later steps, such as GetOriginalAnimals and
                    // the navigation commands, can use aa.Animal.
                    aa.Animal = animal;
                    alertsToAdd.Add(aa);
                }

                RemovedAlertsCount = alertsToAdd.Count;
                // Clear and add form one change set, so the sorted and bound list sees a single
                // update instead of an empty list followed by a refill.
                _removedAlertsSourceList.Edit(innerList =>
                {
                    innerList.Clear();
                    innerList.AddOrUpdate(alertsToAdd);
                });
            });
        }

        /// <summary>
        /// An AlertType string that is not an AlertType name becomes None. No case matches None, so
        /// no animal is found and the method returns null. Heat and health alerts match an
        /// AlertModel by its latest alert id of that kind, but only when that level is not Normal.
        /// Transition alerts match by Id.
        /// </summary>
        private AnimalModel? GetAnimal(ActionAlertModel aa)
        {
            // Load the animal attached to an active alert from this aa in the database.
            if (!Enum.TryParse(aa.AlertType, out AlertType alertType))
            {
                alertType = AlertType.None;
            }

            AlertModel? alert = null;
            TransitionAlertModel? transitionAlert = null;
            switch (alertType)
            {
                case AlertType.Heat:
                    alert = Database.Connection
                                    .Table<AlertModel>()
                                    .FirstOrDefault(a => a.LatestHeatAlertId == aa.AlertId && a.HeatLevel != AlertLevel.Normal);
                    break;
                case AlertType.Health:
                case AlertType.HealthV2:
                    alert = Database.Connection
                                    .Table<AlertModel>()
                                    .FirstOrDefault(a => a.LatestHealthAlertId == aa.AlertId && a.HealthLevel != AlertLevel.Normal);
                    break;
                case AlertType.TransitionAlert:
                    transitionAlert = Database.Connection
                                              .Table<TransitionAlertModel>()
                                              .FirstOrDefault(a => a.Id == aa.AlertId);
                    break;
            }

            // At most one of the two lookups ran, so at most one of them can supply the animal id.
            var animalId = alert?.AnimalId ?? transitionAlert?.AnimalId;
            var animal = animalId == null ? null : Database.Connection
                                                           .Table<AnimalModel>()
                                                           .FirstOrDefault(a => a.Id == animalId);

            if (animal != null)
            {
                // Both properties are overwritten on the loaded animal, so the one that was not
                // looked up becomes null.
                animal.Alert = alert;
                animal.TransitionAlert = transitionAlert;
                return animal;
            }

            return null;
        }

        /// <summary>
        /// Reads the parent's OrderRemovedAlertsProperty when the sort signal arrives, so each
        /// comparer reflects the order chosen at that moment.
        /// </summary>
        private IComparer<ActionAlertModel> SelectSortOrderComparer(ModuleCollectionCarouselViewModel parentViewModel)
        {
            return new RemovedAlertListSortOrderComparer(parentViewModel.OrderRemovedAlertsProperty);
        }

        /// <summary>
        /// Subscribing and then disposing at once reads the parent's current animals, limited to
        /// those linked to a displayed alert, into animalList. StartWithEmpty makes sure there is
        /// an emission even when nothing matches. If there is no parent, the list stays empty and
        /// so does the result.
        /// </summary>
        private List<AnimalModel> GetOriginalAnimals()
        {
            List<AnimalModel> animalList = new List<AnimalModel>();
            _parentViewModel?.AllAnimalsSourceList
                             .Connect()
                             .Filter(AnimalPresentInRemovedAlerts(_removedAlertsList))
                             .ToCollection()
                             .StartWithEmpty()
                             .Subscribe(c => animalList = c.ToList())
                             .Dispose();

            var result = new List<AnimalModel>();
            // The result follows the displayed order of the alerts and has one entry per alert, so
            // an animal with two removed alerts appears twice in a row. Alerts whose animal is not
            // in the parent's list are skipped.
            foreach (var aa in _removedAlertsList)
            {
                var animal = animalList.FirstOrDefault(a => a.Id == aa.Animal.Id);
                if (animal != null)
                {
                    result.Add(animal);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the alerts in the given collection each time it is called, so the filter reflects
        /// the collection's contents at that time.
        /// </summary>
        private Func<AnimalModel, bool> AnimalPresentInRemovedAlerts(ReadOnlyObservableCollection<ActionAlertModel> removedAlertsList)
        {
            return animal => removedAlertsList.Any(aa => aa.Animal?.Id == animal.Id);
        }
    }
}
