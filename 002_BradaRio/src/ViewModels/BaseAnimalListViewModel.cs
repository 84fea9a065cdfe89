/*
 * Filters the parent's shared animal source list by an optional fixed predicate plus a throttled
 * search term. It sorts the result with a comparer picked each time the parent's order command
 * fires, and binds it to a read-only collection on the main thread. It also mirrors the show-name
 * setting and exposes a reload command that runs the incremental sync only when that sync can
 * execute. IsRefreshing is set from three executing streams, turning on at once and off only after
 * half a second of calm. Subclasses supply title, icon, fields and alert type; the alert type
 * steers sort selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Helpers;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using BradaRio.Views;
using Splat;
using Xamarin.Forms;
using System.Reactive.Disposables;
using System.Collections.ObjectModel;
using BradaRio.Services;
using BradaRio.Models;

namespace BradaRio.ViewModels
{
    public abstract class BaseAnimalListViewModel : ReactiveObject
    {
        /// <summary>
        /// Protected so subclasses can build further pipelines on the same filtered stream before
        /// sorting.
        /// </summary>
        protected IObservable<IChangeSet<AnimalModel,int>> AllAnimalsFilteredObservable;
        private readonly ReadOnlyObservableCollection<AnimalModel> _animalsList;
        /// <summary>
        /// Emits a fresh comparer on every execution of the parent's OrderPropertyChangedCommand,
        /// and the Sort below re-sorts the list on each emission.
        /// </summary>
        public IObservable<IComparer<AnimalModel>> OrderPropertyComparer;

        public abstract string Title { get; set; }
        public abstract string Icon { get; set; }
        public abstract AnimalListFieldType FirstField { get; protected set; }
        public abstract AnimalListFieldType SecondField { get; protected set; }
        public abstract AnimalListFieldType ThirdField { get; protected set; }
        public abstract AnimalListFieldType FourthField { get; protected set; }
        /// <summary>
        /// Besides describing the list, this value chooses the comparer when sorting by last alert
        /// date.
        /// </summary>
        public abstract AlertType AlertType { get; protected set; }
        [Reactive] public bool ShowAnimalName { get; set; }
        /// <summary>
        /// Kept in step with AnimalsList.Count through the CollectionChanged subscription at the
        /// end of the constructor.
        /// </summary>
        [Reactive] public int AnimalCount { get; set; }

        public ReadOnlyObservableCollection<AnimalModel> AnimalsList => _animalsList;
        /// <summary>
        /// Both navigation commands pass this list, so a subclass overriding it changes what the
        /// detail and chart pages can page through.
        /// </summary>
        public virtual ReadOnlyObservableCollection<AnimalModel> ActualAnimalList => AnimalsList;
        [Reactive] public string ExplanationText { get; set; }
        [Reactive] public AlertType DemoPopupAlertType { get; set; }
        public Command ExplanationTextButtonCommand { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }
        [Reactive] public string SearchTerm { get; set; }

        public ReactiveCommand<AnimalModel, Unit> AnimalSelectionCommand { get; private set; }
        // changed to parameter to add the correct AlertType when navigating
        public ReactiveCommand<(AnimalModel, AlertType), Unit> NavigateToChartCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> ForceReload { get; private set; }

        /// <summary>
        /// Holds the list-binding pipeline and the count subscription created in the constructor.
        /// </summary>
        protected CompositeDisposable CompositeDisposable = new CompositeDisposable();

        public BaseAnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel, Func<AnimalModel, bool> expression = null)
        {
            // OrderProperty is read when the command fires, not at construction, so the comparer
            // always matches the current selection.
            OrderPropertyComparer = parentViewModel.OrderPropertyChangedCommand
                .Select(_ => SelectSortOrderComparer(parentViewModel));
            // The term is applied only after typing pauses for 250 ms, and each emission builds a
            // new predicate that makes Filter re-check every animal.
            var search = this.WhenValueChanged(model => model.SearchTerm)
                              .Throttle(TimeSpan.FromMilliseconds(250))
                              .Select(s => CreateSearchAnimalPredicate(expression, s));
            AllAnimalsFilteredObservable = parentViewModel?.AllAnimalsSourceList.Connect().Filter(search);

            // Bind assigns _animalsList here during construction, which AnimalsList and the count
            // subscription below rely on; ObserveOn makes the bound collection change only on the
            // UI thread.
            AllAnimalsFilteredObservable
                .Sort(OrderPropertyComparer)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _animalsList)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(CompositeDisposable);

            var settingsService = Locator.Current.GetService<SettingsService>();
            settingsService.OnSettingChanged += (s, e) =>
            {
                // Only this key is handled, and its value is cast to bool, so the setting must
                // hold a bool.
                if (e.Key == "SettingShowAnimalName")
                {
                    ShowAnimalName = (bool)e.Value;
                }
            };
            // Sets the initial value, which is false when nothing is stored; later changes arrive
            // through the handler above.
            ShowAnimalName = settingsService.GetSetting("SettingShowAnimalName", false);

            var webserviceCall = Splat.Locator.Current.GetService<PeriodicWebserviceCall>();
            // update the list
            ForceReload = ReactiveCommand.CreateFromTask(async () =>
            {
                // CanExecute's current value is checked first, so while the sync is already
                // running the reload does nothing.
                if (await webserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync())
                    await webserviceCall.IncrementalSyncCommand.Execute();
            });
            // Failures are logged as warnings rather than surfaced to the view.
            ForceReload.ThrownExceptions.Subscribe(ex => this.Log().Warn(ex, "Exception in ForceReload"));

            //Mark as refreshing while the reload command is running
            var isRefreshing = new List<IObservable<bool>>
            {
                ForceReload.IsExecuting,
                webserviceCall.IncrementalSyncCommand.IsExecuting,
                parentViewModel.ReloadAllAnimalsFromDatabaseCommand.IsExecuting
            }.CombineLatest().Select(list => list.Any(b => b)).ObserveOn(RxApp.MainThreadScheduler);
            // Prevent flickering
            isRefreshing.Where(b => b)
                        .Subscribe(b => IsRefreshing = b);
            //this also prevents flickering, but the UI still changes the state too quickly possibly
            isRefreshing.Throttle(TimeSpan.FromSeconds(0.5))
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(b => IsRefreshing = b);

            // to open the Animal details page
            AnimalSelectionCommand = ReactiveCommand.CreateFromTask<AnimalModel>(async (animal) =>
            {
                // Passes the whole current list along with the tapped animal.
                await new CowDetailsCollectionPageNavigator(null).ToCowDetails(ActualAnimalList, animal);
            });
            
            // to open the chart page
            NavigateToChartCommand = ReactiveCommand.CreateFromTask<(AnimalModel,AlertType)>(async (args) =>
            {
                // Item1 is the animal and Item2 the alert type forwarded to the chart page.
                await new CowDetailsCollectionPageNavigator(null).ToChart(ActualAnimalList, args.Item1, args.Item2);
            });
            // Navigation errors are only logged.
            NavigateToChartCommand.ThrownExceptions.Subscribe(exception => this.Log().Error(exception, "Error in NavigateToChartCommand"));

            //Provide live AnimalCount
            Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => ((INotifyCollectionChanged)AnimalsList).CollectionChanged += h,
                    h => ((INotifyCollectionChanged)AnimalsList).CollectionChanged -= h)
                .Subscribe(_ => AnimalCount = AnimalsList.Count)
                .DisposeWith(CompositeDisposable);
        }

        /// <summary>
        /// Alert-specific comparers apply only when ordering by LastAlertDate and AlertType is
        /// Heat, Health or TransitionAlert. For example, LastAlertDate with Health yields
        /// HealthAlertListSortOrderComparer. Any other alert type or order column falls back to
        /// AnimalListsSortOrderComparer built from OrderProperty.
        /// </summary>
        IComparer<AnimalModel> SelectSortOrderComparer(ModuleCollectionCarouselViewModel parentViewModel)
        {
            if (parentViewModel.OrderProperty == OrderColumn.LastAlertDate)
            {
                switch (this.AlertType)
                {
                    case AlertType.Heat:
                        return new HeatAlertListSortOrderComparer();
                    case AlertType.Health:
                        return new HealthAlertListSortOrderComparer();
                    case AlertType.TransitionAlert:
                        return new TransitionAlertListSortOrderComparer();
                    default:
                        return new AnimalListsSortOrderComparer(parentViewModel.OrderProperty);
                }
            }
            else
            {
                return new AnimalListsSortOrderComparer(parentViewModel.OrderProperty);
            }
        }

        /// <summary>
        /// A null expression or a blank search term each accepts every animal. Otherwise the term
        /// must be a substring of AnimalNr's text, so "12" matches 312 and 1205 but not 21.
        /// </summary>
        Func<AnimalModel, bool> CreateSearchAnimalPredicate(Func<AnimalModel, bool> expression, string searchTerm) =>
            model => (expression == null || expression(model))
                     && (string.IsNullOrWhiteSpace(searchTerm) || model.AnimalNr.ToString().Contains(searchTerm));
    }
}
