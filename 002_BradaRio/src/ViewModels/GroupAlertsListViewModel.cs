using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	/// <summary>
	/// Group alerts for the groups selected in the physical groups service, sorted by the parent's
	/// chosen order, with the count and refresh spinner state kept alongside.
	/// </summary>
	public class GroupAlertsListViewModel : ReactiveObject
	{
		#region Setup

		/// <summary>
		/// When no service is passed in, it is resolved from the Splat locator, so one must be
		/// registered before construction.
		/// </summary>
		public GroupAlertsListViewModel(ModuleCollectionCarouselViewModel parentViewModel, PhysicalGroupsService physicalGroupsService = null)
		{
			Title = Translations.Translations.GroupAlerts;
			Icon = "List.png";

			CompositeDisposable = new CompositeDisposable();

			// Demo explanation text and the command that opens the explanation for group alerts
			ExplanationText = Translations.Translations.DemoExplanationGroupAlerts;
			// The command only sets the popup type; showing the explanation is left to whatever
			// observes DemoPopupAlertType.
			ExplanationTextButtonCommand = new Command(() => DemoPopupAlertType = AlertType.Group);

			// Initialize the physical groups service
			_physicalGroupsService = physicalGroupsService ?? Locator.Current.GetService<PhysicalGroupsService>();

			// Setup order property to be the textual representation of the (chosen) ActivityModelProperty
			OrderPropertyComparer = parentViewModel.OrderGroupAlertsPropertyChangedCommand
				.Select(_ => SelectSortOrderComparer(parentViewModel));

			// We add the DynamicData SourceCache here that holds the underlying raw data model
			_groupAlertsSourceList = new SourceCache<GroupAlertModel, long>(ga => ga.Id);

			// We setup the DynamicData pipeline, which listens to changes in the _groupAlertsSourceList:
			// each time group alerts are added or removed, we get a notification
			_groupAlertsSourceList
				// We connect to the source cache
				.Connect()
				// Now we apply the comparison operator so the changes are sorted along the selected property
				.Sort(OrderPropertyComparer)
				// Incoming source data do not originate from the Dispatcher thread due to the background loader
				// that we use below. It is therefore important to ensure that all changes to the View (here indirectly
				// by changing the ObservableCollection _groupAlertsList which is bound) happen on the dispatcher thread
				.ObserveOn(RxApp.MainThreadScheduler)
				// Finally here, an ObservableCollection (_groupAlertsList) gets wrapped around the resulting list
				.Bind(out _groupAlertsList)
				.DisposeMany()
				.Subscribe()
				.DisposeWith(CompositeDisposable);

			ReloadGroupAlertsFromDatabaseCommand = ReactiveCommand.CreateFromTask(_ => ReloadGroupAlertsFromDatabase(), outputScheduler: RxApp.MainThreadScheduler);
			// Execute returns a cold observable, so without Subscribe the initial load would not
			// run.
			ReloadGroupAlertsFromDatabaseCommand.Execute().Subscribe();

			// Force reload runs an incremental sync if it can currently be executed
			var webserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
			ForceReload = ReactiveCommand.CreateFromTask(async () =>
			{
				// Only runs a sync the command currently allows, such as when none is already
				// running.
				if (await webserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync())
					await webserviceCall.IncrementalSyncCommand.Execute();
			});

			// Handle exceptions that are not handled
			ForceReload.ThrownExceptions
				.Subscribe(ex => this.Log().Warn(ex, "Exception in ForceReload"));

			// Watch for changes to data: If anything is emitted at all, it means that the underlying structure has changed
			Observable.Merge(
					webserviceCall.RecentlyUpdated,
					_physicalGroupsService.GroupsChanged
				)
				// For bulk loads, we must debounce the incoming data, we use 300 msec here
				.Throttle(TimeSpan.FromMilliseconds(300))
				.Subscribe(x => ReloadGroupAlertsFromDatabaseCommand.Execute().Subscribe(_=>{}, _=>{}))
				.DisposeWith(CompositeDisposable);

			// Setup the spinner variable (which reports when reloading is in progress)
			var anyCommandExecuting = new IObservable<bool>[]
				{ForceReload.IsExecuting, webserviceCall.IncrementalSyncCommand.IsExecuting, ReloadGroupAlertsFromDatabaseCommand.IsExecuting}.CombineLatest()
				.Select(list => list.Any(b => b))
				.ObserveOn(RxApp.MainThreadScheduler);

			// The spinner is shown immediately, but only reset once the state has been stable for half a second
			anyCommandExecuting
				.Where(b => b)
				.Subscribe(b => IsRefreshing = b);

			// Turning off waits for 0.5 s of stable state. For example, if a reload ends and a
			// sync starts 0.3 s later, the spinner stays on.
			anyCommandExecuting
				.Throttle(TimeSpan.FromSeconds(0.5))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(b => IsRefreshing = b);

			// Watch for changes to the collection as a whole (update row count of this module)
			Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
					h => ((System.Collections.Specialized.INotifyCollectionChanged)GroupAlertsList).CollectionChanged += h,
					h => ((System.Collections.Specialized.INotifyCollectionChanged)GroupAlertsList).CollectionChanged -= h
				)
				.Subscribe(_ => GroupAlertsCount = GroupAlertsList.Count)
				.DisposeWith(CompositeDisposable);
		}

		private async Task ReloadGroupAlertsFromDatabase()
		{
			// SQLite reads and filtering run off the UI thread; the sort pipeline moves the
			// resulting changes back to the main thread.
			await Task.Run(() =>
			{
				// Load group alerts, all groups, physical groups and biological groups
				// into memory
				var allGroupAlerts = Database.Connection.Table<GroupAlertModel>().ToList();
				var allGroups = Database.Connection.Table<GroupModel>().ToDictionaryForgiving(model => model.Id);
				var allPhysicalGroups = Database.Connection.Table<PhysicalGroupModel>().ToDictionaryForgiving(model => model.Id);
				// Holds only the biological groups, keyed by Id; any alert whose group is among
				// them passes the filter below.
				var biologicalGroups = Database.Connection.Table<GroupModel>().ToList()
					.Where(g => g.IsBiologicalGroup)
					.ToDictionaryForgiving(model => model.Id);

				var alertsToAdd = new List<GroupAlertModel>();

				foreach (var alert in allGroupAlerts)
				{
					// Null when no group row has this GroupId; such alerts are kept only when
					// "all" or "not in group" is selected.
					alert.Group = allGroups.GetValue(alert.GroupId);

					// An alert is kept if all groups are selected, if it has no group and "not in
					// group" is selected, or if its group's physical group is selected or the
					// group is biological.
					if (!_physicalGroupsService.IsAllSelected)
					{
						if (!_physicalGroupsService.IsNotInGroupSelected || alert.Group != null)
						{
							if (alert.Group == null || !(allPhysicalGroups.GetValue(alert.Group.Id)?.IsSelected ?? false))
							{
								if (alert.Group == null || biologicalGroups.GetValue(alert.Group.Id) == null)
								{
									continue;
								}
							}
						}
					}

					alertsToAdd.Add(alert);
				}

				// Clearing and refilling inside one Edit sends subscribers a single change set, so
				// the list never shows an empty intermediate state and alerts gone from the
				// database are dropped.
				_groupAlertsSourceList.Edit(innerList =>
				{
					innerList.Clear();
					innerList.AddOrUpdate(alertsToAdd);
				});
			});
		}

		/// <summary>
		/// A new comparer is built on each order change from the parent's current
		/// OrderGroupAlertsProperty, which triggers a full re-sort.
		/// </summary>
		private IComparer<GroupAlertModel> SelectSortOrderComparer(ModuleCollectionCarouselViewModel parentViewModel)
		{
			return new GroupAlertListSortOrderComparer(parentViewModel.OrderGroupAlertsProperty);
		}

		#endregion

		#region Properties

		private readonly PhysicalGroupsService _physicalGroupsService;

		/// <summary>
		/// Keyed by alert Id, so an alert with an Id already present replaces the earlier entry
		/// instead of duplicating it.
		/// </summary>
		public readonly SourceCache<GroupAlertModel, long> _groupAlertsSourceList;
		private readonly ReadOnlyObservableCollection<GroupAlertModel> _groupAlertsList;

		protected CompositeDisposable CompositeDisposable;

		public IObservable<IComparer<GroupAlertModel>> OrderPropertyComparer;

		// -------------------------------
		// Titles and icons

		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		// Amount of group alerts populating this list
		[Reactive]
		public int GroupAlertsCount { get; set; }

		// The list containing the group alerts
		public ReadOnlyObservableCollection<GroupAlertModel> GroupAlertsList => _groupAlertsList;

		[Reactive]
		public bool IsRefreshing { get; set; }

		// -------------------------------
		// Force reload command [handles reloading via web request]

		public ReactiveCommand<Unit, Unit> ForceReload { get; private set; }

		// -------------------------------
		// Command to reload group alerts from database

		public ReactiveCommand<Unit, Unit> ReloadGroupAlertsFromDatabaseCommand { get; private set; }

		#endregion

		#region Demo Explanation

		[Reactive]
		public string ExplanationText { get; set; }

		[Reactive]
		public AlertType DemoPopupAlertType { get; set; }

		public Command ExplanationTextButtonCommand { get; set; }

		#endregion
	}
}
