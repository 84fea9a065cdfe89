/*
 * Edits which physical groups are selected, along with "all" and "not in group" flags, and saves
 * them through PhysicalGroupsService. The groups sit in a source cache keyed by Id, which is
 * sorted by name into AllGroupsList on the main thread. A SelectionChanged event from any group,
 * or a user change of IsNotInGroupSelected, marks the view dirty and may flip IsAllSelected.
 * ToggleAll copies IsAllSelected onto every group. The _toggledFromCodeBehind flag lets a change
 * made by code skip one ToggleAll run. The constructor runs the load once, and SaveCommand is
 * enabled only while IsDirty is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

namespace BradaRio.ViewModels
{
	public class GroupSelectionViewModel : ReactiveObject
	{
		/// <summary>
		/// Set just before code assigns IsAllSelected or IsNotInGroupSelected, so that the change
		/// is not treated as a user toggle. ToggleAll clears it when it consumes it.
		/// </summary>
		bool _toggledFromCodeBehind;

		private readonly SourceCache<PhysicalGroupModel, long> _allGroupsSourceList;
		private CompositeDisposable _compositeDisposable;

		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Icon { get; set; }

		[Reactive]
		public bool IsAllSelected { get; set; }

		[Reactive]
		public bool IsNotInGroupSelected { get; set; }

		[Reactive]
		public bool IsDirty { get; set; }

		public IObservableCollection<PhysicalGroupModel> AllGroupsList { get; }

		public ReactiveCommand<Unit, Unit> LoadAllGroups { get; }

		public ReactiveCommand<Unit, Unit> SaveCommand { get; }

		public GroupSelectionViewModel(PhysicalGroupsService physicalGroupsService = null)
		{
			Title = Translations.Translations.Groups;

			Icon = "List.png";

			AllGroupsList = new ObservableCollectionExtended<PhysicalGroupModel>();

			_compositeDisposable = new CompositeDisposable();

			// Starts true so the initial WhenAnyValue emission and the initial load do not mark
			// the view dirty.
			_toggledFromCodeBehind = true;

			physicalGroupsService = physicalGroupsService ?? Locator.Current.GetService<PhysicalGroupsService>();

			_allGroupsSourceList = new SourceCache<PhysicalGroupModel, long>(t => t.Id);

			_allGroupsSourceList.Connect()
				.Sort(new PhysicalGroupModelNameComparer(), resetThreshold: 100)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Bind(AllGroupsList)
				.Subscribe()
				.DisposeWith(_compositeDisposable);

			// MergeMany listens to SelectionChanged on every cached group and stops listening when
			// a group leaves the cache.
			_allGroupsSourceList.Connect()
				.MergeMany(g => Observable.FromEventPattern(handler => g.SelectionChanged += handler, handler => g.SelectionChanged -= handler))
				.Subscribe(e =>
			   {
				   IsDirty = true;

				   ChangeSelectAll(((PhysicalGroupModel)e.Sender).IsSelected);
			   }).DisposeWith(_compositeDisposable);

			// Only user-driven changes pass the filter. Unticking "not in group" clears
			// IsAllSelected.
			this.WhenAnyValue(model => model.IsNotInGroupSelected).Where(_ => !_toggledFromCodeBehind).Subscribe(selected =>
			{
				IsDirty = true;

				ChangeSelectAll(selected);
			}).DisposeWith(_compositeDisposable);

			LoadAllGroups = ReactiveCommand.Create(() =>
			{
				var groups = physicalGroupsService.GetAllPhysicalGroups();
				_allGroupsSourceList.Edit(mutableList =>
				{
					mutableList.Clear();
					mutableList.AddOrUpdate(groups);
				});

				var allSelectedChanged = IsAllSelected != physicalGroupsService.IsAllSelected;
				// Keeps the IsNotInGroupSelected subscription from treating the loaded value as a
				// user edit.
				_toggledFromCodeBehind = true;
				IsNotInGroupSelected = physicalGroupsService.IsNotInGroupSelected;
				// Raised only when IsAllSelected changes, so the ToggleAll fired by that change is
				// skipped rather than overwriting the loaded selections.
				_toggledFromCodeBehind = allSelectedChanged;
				IsAllSelected = physicalGroupsService.IsAllSelected;
			});
			SaveCommand = ReactiveCommand.Create(() =>
			{

				physicalGroupsService.IsAllSelected = IsAllSelected;
				physicalGroupsService.IsNotInGroupSelected = IsNotInGroupSelected;
				// Passes the sorted, bound list, so the service receives every group with its
				// current IsSelected state.
				physicalGroupsService.UpdateAll(AllGroupsList);
				IsDirty = false;
			}, this.WhenAnyValue(x => x.IsDirty));

			// The empty handlers swallow the result and any load error.
			LoadAllGroups.Execute().Subscribe(_ => {}, _ => {});

			// Re-arms user handling after the initial load.
			_toggledFromCodeBehind = false;
		}

		private void ChangeSelectAll(bool groupSelected)
		{
			// Deselecting any group clears IsAllSelected. The flag makes the ToggleAll that
			// follows skip, so the other selections are kept.
			if (!groupSelected && IsAllSelected == true)
			{
				_toggledFromCodeBehind = true;
				IsAllSelected = false;
			}

			// Example: with 3 groups and 2 selected, selecting the third while
			// IsNotInGroupSelected is true sets IsAllSelected.
			if (groupSelected && IsAllSelected == false && IsNotInGroupSelected == true && _allGroupsSourceList.Items.All(g => g.IsSelected))
			{
				_toggledFromCodeBehind = true;
				IsAllSelected = true;
			}
		}

		public void ToggleAll()
		{
			// Consumes the flag once, so only a code-driven change is ignored.
			if (_toggledFromCodeBehind)
			{
				_toggledFromCodeBehind = false;
				return;
			}

			// Sets IsSelected on each group and then re-adds the items inside the edit, so the
			// cache emits an update batch for the bound list.
			_allGroupsSourceList.Edit(innerList =>
			{
				foreach (var group in _allGroupsSourceList.Items)
				{
					group.IsSelected = IsAllSelected;
				}

				innerList.AddOrUpdate(_allGroupsSourceList.Items);
			});

			// The flag is false at this point, so if the value changes, the IsNotInGroupSelected
			// subscription marks the view dirty.
			IsNotInGroupSelected = IsAllSelected;
		}
	}
}
